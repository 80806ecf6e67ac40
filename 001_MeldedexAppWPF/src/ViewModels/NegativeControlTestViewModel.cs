/*
 * Runs a negative quality-control test on the connected device. The constructor wires the device's
 * completion and error events and starts the test. On completion, the score is stored in
 * NavigationServiceContext for the result screen, saved for the current QC user, and the view
 * moves to NegativeControlResultView. On error, the code is recorded in the same context and the
 * view moves to TestErrorView. Each handler first detaches both events from the current device, so
 * a later event does not trigger a second navigation.
 */
using Meldedex.App.WPF.Services;
using Meldedex.App.WPF.Services.Navigation;
using Meldedex.App.WPF.Services.QualityControl;
using Meldedex.App.WPF.Views;
using Meldedex.Common.Domain;
using Meldedex.Common.Enums;
using Meldedex.Logging;
using Meldedex.Sdk;
using Meldedex.Sdk.Interfaces;
using System.Windows;

namespace Meldedex.App.WPF.ViewModels
{
    public class NegativeControlTestViewModel : ViewModelBase
    {
        private readonly IMeldedexSdk _meldedexSdk;
        private readonly IQualityControl _qualityControl;
        private readonly INavigationService _navigationService;
        public NegativeControlTestViewModel(IMeldedexSdk meldedexSdk, IQualityControl qualityControl, INavigationService navigationService)
        {
            QCUserName = NavigationServiceContext.QCUserName;
            _navigationService = navigationService;

            _meldedexSdk = meldedexSdk;
            _qualityControl = qualityControl;
            var currentMeldedex = _meldedexSdk.Meldedex;
            if (currentMeldedex != null)
            {
                UnsubscribeFromMeldedexEvents(currentMeldedex);
                SubscribeToMeldedexEvents(currentMeldedex);
                // The test result is not awaited here. The outcome arrives only through the two
                // subscribed events, so the constructor returns right away.
                currentMeldedex.StartTestAsync(TestType.QualityControl); // start negative test
                LoggerService.LogInfo("NegativeControlTestView - Starting Quality Control test.");
            }

            LoggerService.LogDebug("NegativeControlTestView - Timer started.");
        }

        public string QCUserName { get; }

        private void CurrentMeldedex_TestCompleted(object sender, MeldedexEventTestCompletedArgs e)
        {
            LoggerService.LogInfo($"NegativeControlTestView - Test completed with score {e.Score}.");
            // Detaching both handlers on the first outcome keeps a late error or second completion
            // from navigating again.
            if (_meldedexSdk.Meldedex != null)
            {
                UnsubscribeFromMeldedexEvents(_meldedexSdk.Meldedex);
            }

            short score = e.Score;
            // The score is stored before saving, so the result screen still receives it if the
            // save fails. A failed save is only logged.
            NavigationServiceContext.NegativeTestScore = score;
            bool saved = SaveNegativeScore(score);

            if (!saved)
            {
                LoggerService.LogError("NegativeControlTestView - Failed to save negative score.");
            }

            // Ensure navigation happens on the UI thread
            Application.Current.Dispatcher.Invoke(NavigateToNegativeTestResultsView);
        }

        private bool SaveNegativeScore(short score)
        {
            LoggerService.LogDebug($"NegativeControlTestView - Saving negative score {score}.");
            // A null user name is passed on as an empty string.
            string qcUserName = NavigationServiceContext.QCUserName ?? string.Empty;
            int result = _qualityControl.SaveQualityControlTest(qcUserName, score, QualityControlTestType.Negative);

            // Any nonzero return counts as saved. For example, 1 or -1 gives true, and only 0
            // gives false.
            return result is not 0;
        }

        private void CurrentMeldedex_Meldedex_Error(object sender, MeldedexEventErrorArgs e)
        {
            LoggerService.LogError($"Quality Control - MeldedexError: {e.ErrorCode}.");
            if (_meldedexSdk.Meldedex != null)
            {
                UnsubscribeFromMeldedexEvents(_meldedexSdk.Meldedex);
            }
            // The code is set before dispatching navigation, so the shared context already holds
            // it when TestErrorView comes up.
            NavigationServiceContext.SetErrorState(e.ErrorCode);

            // Dispatcher.Invoke blocks the thread that raised the device event until the
            // navigation has run on the UI thread.
            Application.Current.Dispatcher.Invoke(NavigateToTestErrorView);
        }

        private void NavigateToNegativeTestResultsView()
        {
            LoggerService.LogInfo("NegativeControlTestView - Navigating to NegativeControlResultView.");
            _navigationService.GoTo(nameof(NegativeControlResultView));
        }

        private void NavigateToTestErrorView()
        {
            _navigationService.GoTo(nameof(TestErrorView));
        }

        private void SubscribeToMeldedexEvents(IMeldedex meldedex)
        {
            meldedex.TestCompleted += CurrentMeldedex_TestCompleted;
            meldedex.MeldedexError += CurrentMeldedex_Meldedex_Error;
        }

        private void UnsubscribeFromMeldedexEvents(IMeldedex meldedex)
        {
            meldedex.TestCompleted -= CurrentMeldedex_TestCompleted;
            meldedex.MeldedexError -= CurrentMeldedex_Meldedex_Error;
        }
    }
}
