/*
 * Navigates to a named view or a breath test type, or refreshes.
 */
using Meldedex.Sdk;

namespace Meldedex.App.WPF.Services.Navigation
{
    public interface INavigationService
    {
        void GoTo(string view);

        void GoToBreathTest(TestType testType);

        void Refresh();
    }
}
