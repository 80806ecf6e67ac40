/*
 * Persists a breath test score or a test error, each returning an int.
 */
using Meldedex.Sdk;

namespace Meldedex.App.WPF.Services.BreatheTest
{
    public interface IBreathTestService
    {
        int SaveBreathTestInDb(int score, TestType testType);
        int SaveTestErrorToDb();
    }
}
