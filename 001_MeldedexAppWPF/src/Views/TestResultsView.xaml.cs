/*
 * Code-behind for the results page. On each Loaded it builds a view model from shared singletons
 * and new service instances, sets it as DataContext and initializes it. On Unloaded it
 * unsubscribes that view model. Retry navigates to a new feedback page for the current test type.
 */
using System.Windows;
using System.Windows.Controls;
using Meldedex.App.WPF.Services;
using Meldedex.App.WPF.Services.BreatheTest;
using Meldedex.App.WPF.Services.Navigation;
using Meldedex.App.WPF.Services.QualityControl;
using Meldedex.App.WPF.Services.Sound;
using Meldedex.App.WPF.ViewModels;
using Meldedex.Logging;

namespace Meldedex.App.WPF.Views
{
    public partial class TestResultsView : Page
    {
        public TestResultsView()
        {
            InitializeComponent();

            Loaded += TestResultsView_Loaded;
            Unloaded += TestResultsView_Unloaded;

            LoggerService.LogDebug("TestResultsView initialized.");
        }

        private void TestResultsView_Loaded(object sender, RoutedEventArgs e)
        {
            // A new view model is built on every Loaded, so returning to the page runs Initialize
            // on a fresh instance.
            TestResultsViewModel viewModel = new(
                new BreathTestService(new QualityControlService(), MeldedexService.sdk, MeldedexService.Db),
                new QualityControlService(),
                SoundService.Instance,
                Services.Navigation.NavigationService.Instance,
                MeldedexService.sdk,
                ScoreService.Score
            );

            DataContext = viewModel;

            viewModel.Initialize();
        }

        /// <summary>
        /// The "as" cast makes this a no-op when DataContext is not a TestResultsViewModel.
        /// </summary>
        private void TestResultsView_Unloaded(object sender, RoutedEventArgs e)
        {
            (DataContext as TestResultsViewModel)?.Unsubscribe();
        }

        private void RETRY_Clicked(object sender, RoutedEventArgs e)
        {
            LoggerService.LogInfo("Retry button clicked");

            // The test type is read from NavigationServiceContext at click time.
            BreathManeuverFeedbackView newView = new(NavigationServiceContext.TestType);
            // Inside a Page this name resolves to the page's own WPF NavigationService property,
            // not the application's navigation service used above.
            NavigationService.Navigate(newView);
        }
    }
}
