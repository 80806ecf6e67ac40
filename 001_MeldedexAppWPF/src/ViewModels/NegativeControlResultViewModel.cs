/*
 * Shows the outcome of a negative quality-control test. The constructor reads the score and QC
 * user name left in NavigationServiceContext by the test screen, grades the score against that
 * user's target score, and stores the result with its localized text. Next continues to
 * breath-maneuver feedback inside the main window's ContentFrame, and Home returns to the
 * quality-control page.
 */
using CommunityToolkit.Mvvm.Input;
using Meldedex.App.WPF.Services;
using Meldedex.App.WPF.Services.Navigation;
using Meldedex.App.WPF.Services.QualityControl;
using Meldedex.App.WPF.Views;
using Meldedex.Common.Domain;
using Meldedex.Common.Enums;
using Meldedex.Logging;
using Meldedex.Sdk;
using Meldedex.Sdk.Interfaces;
using System.Windows.Controls;
using Application = System.Windows.Application;

namespace Meldedex.App.WPF.ViewModels
{
    public partial class NegativeControlResultViewModel : ViewModelBase
    {
        /// <summary>
        /// All values are fixed here, so NavigationServiceContext must already hold the score and
        /// user name when this view model is created.
        /// </summary>
        public NegativeControlResultViewModel()
        {
            Score = NavigationServiceContext.NegativeTestScore;

            IQCTestAnalyzer qcTestAnalyzer = new QCTestAnalyzer();

            var qcTest = new QCUserTest
            {
                Score = Score,
                TestType = QualityControlTestType.Negative,
            };

            var qualityControlService = new QualityControlService();
            QCUser thisQCUser = qualityControlService.GetQCUserByName(NavigationServiceContext.QCUserName!);

            // The grade depends on the looked-up user's TargetTestScore, so the same score can
            // grade differently for different QC users.
            TestResult = qcTestAnalyzer.GetQCTestResult(qcTest, thisQCUser.TargetTestScore);
            TestResultString = TestResult.ToResourceString();
        }

        public short Score { get; }
        public TestResult TestResult { get; }
        public string TestResultString { get; }

        [RelayCommand]
        static void Next()
        {
            LoggerService.LogDebug("NegativeControlResultView - Next button clicked. Navigating to BreathManeuverFeedbackView.");
            // The frame is looked up by name on the main window. If the window or the frame is
            // missing, Navigate is skipped and nothing happens.
            var frameContent = Application.Current?.MainWindow?.FindName("ContentFrame") as Frame;
            frameContent?.Navigate(new BreathManeuverFeedbackView(TestType.QualityControl));
        }

        [RelayCommand]
        static void Home()
        {
            NavigationService.Instance.GoTo(nameof(QualityControlPage));
        }
    }
}
