/*
 * Waits for the outcome of the test already running on the device and routes to the next screen. A
 * completed test hands the score to ScoreService, and for a real test may update device credit and
 * sends the score through ExpairUtils before going to TestResultsView. An error records its code
 * in NavigationServiceContext, stops all sounds and goes to the error view. Each handler detaches
 * both events first.
 */
using Meldedex.App.WPF.Services;
using Meldedex.App.WPF.Services.Report;
using Meldedex.App.WPF.Services.Sound;
using Meldedex.App.WPF.Utils;
using Meldedex.App.WPF.Views;
using Meldedex.Logging;
using Meldedex.Sdk;
using System.Windows;

namespace Meldedex.App.WPF.ViewModels
{
    public class PreparingTestResultViewModel : ViewModelBase
    {
        private readonly object _eventLock = new();
        public PreparingTestResultViewModel()
        {
            UnsubscribeFromMeldedexEvents();
            SubscribeToMeldedexEvents();
        }

        private void SubscribeToMeldedexEvents()
        {
            LoggerService.LogDebug("PreparingTestResultView - Subscribing to Meldedex events.");
            // With no device connected, nothing is subscribed and this view model receives no
            // outcome.
            if (MeldedexService.sdk.Meldedex != null)
            {
                MeldedexService.sdk.Meldedex.TestCompleted += Meldedex_TestCompleted;
                MeldedexService.sdk.Meldedex.MeldedexError += CurrentMeldedex_Meldedex_Error;
            }
        }

        private void UnsubscribeFromMeldedexEvents()
        {
            LoggerService.LogDebug("PreparingTestResultView - Unsubscribing from Meldedex events.");
            if (MeldedexService.sdk.Meldedex != null)
            {
                MeldedexService.sdk.Meldedex.TestCompleted -= Meldedex_TestCompleted;
                MeldedexService.sdk.Meldedex.MeldedexError -= CurrentMeldedex_Meldedex_Error;
            }
        }

        private void Meldedex_TestCompleted(object sender, MeldedexEventTestCompletedArgs e)
        {
            LoggerService.LogInfo($"PreparingTestResultView - Test completed with score {e.Score}.");
            ScoreService.OnTestCompleted(e.Score);

            UnsubscribeFromMeldedexEvents();

            if (NavigationServiceContext.IsRealTest())
            {
                // ScoreService.OnTestCompleted has already run, so this checks the repeat count
                // after this score was recorded. Credit is updated only when the count is exactly
                // 2; with 3 or 1 left it is skipped.
                if (ScoreService.NumbersOfRepeatsLeft == 2)
                {
                    MeldedexService.sdk.Meldedex?.UpdateCredit();
                }

                ExpairUtils.SendNOValue(e.Score);
            }

            Application.Current.Dispatcher.Invoke(() => Services.Navigation.NavigationService.Instance.GoTo(nameof(TestResultsView)));
        }

        private void CurrentMeldedex_Meldedex_Error(object sender, MeldedexEventErrorArgs e)
        {
            LoggerService.LogError($"PreparingTestResultView - Meldedex error occurred: {e.ErrorCode}.");

            // The lock makes concurrent error events on this instance unsubscribe, set state and
            // navigate one after another. The completion handler does not take this lock.
            lock (_eventLock)
            {
                UnsubscribeFromMeldedexEvents();
                NavigationServiceContext.SetErrorState(e.ErrorCode);
                // Invoke is called while holding the lock, so the event thread keeps the lock
                // until HandleError finishes on the UI thread.
                Application.Current.Dispatcher.Invoke(HandleError);
            }
        }

        private static void HandleError()
        {
            // Sounds are stopped before the error view is shown.
            SoundService.Instance.StopAll();
            NavigateToErrorView();
        }
    }
}
