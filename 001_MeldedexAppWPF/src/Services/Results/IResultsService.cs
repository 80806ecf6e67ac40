/*
 * Supplies past test results as an enumerable sequence.
 */
using Meldedex.App.WPF.Models;

namespace Meldedex.App.WPF.Services.Results
{
    public interface IResultsService
    {
        IEnumerable<Result> GetPastResults();
    }
}
