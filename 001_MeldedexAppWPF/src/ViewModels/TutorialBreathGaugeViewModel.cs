/*
 * Tutorial variant of the breath gauge: the base is built in training mode with the chosen test
 * type, and this class supplies its own flow-rate handler. Each flow sample moves the gauge; the
 * first sample above 1 starts the training timer, samples are collected while it runs, and once
 * the test duration is reached the device test stops and the practice is graded. StartTest clears
 * the collected samples before the base starts a new run.
 */
using Meldedex.App.WPF.Services.Sound;
using Meldedex.Common;
using Meldedex.Common.Constants;
using Meldedex.Common.Enums;
using Meldedex.Logging;
using Meldedex.Sdk;
using Meldedex.Sdk.Interfaces;

namespace Meldedex.App.WPF.ViewModels;
public class TutorialBreathGaugeViewModel : BreathGaugeViewModel 
{
    /// <summary>
    /// Multiplied by TestDuration to give the number of consecutive in-range samples that counts as
    /// success.
    /// </summary>
    private const int TimeToSpendInGreenInS = 5;
    private readonly List<float> _tutorialFlows = new List<float>();

    public TutorialBreathGaugeViewModel(TestType testType, IMeldedexSdk meldedexSdk) 
        : base(TestType.Training, testType, meldedexSdk) 
    {
    }

    protected override void SubscribeToMeldedexEvents()
    {
        if (MeldedexSdk.Meldedex == null)
            return;

        MeldedexSdk.Meldedex.TestFlowRate += CurrentMeldedex_TutorialTestFlowRate;
    }

    protected override void UnsubscribeFromMeldedexEvents()
    {
        if (MeldedexSdk.Meldedex == null)
            return;

        MeldedexSdk.Meldedex.TestFlowRate -= CurrentMeldedex_TutorialTestFlowRate;
    }

    public override void StartTest()
    {
        _tutorialFlows.Clear();
        base.StartTest();
    }

    private void CurrentMeldedex_TutorialTestFlowRate(object sender, MeldedexEventTestFlowRateArgs e)
    {
        LoggerService.LogDebug($"TutorialTestFlowRate - {e.Rate}.");
        //UI Data Update
        var flowRate = e.Rate;

        // Invoke returns once the async lambda reaches its await, so the two-second pause runs on
        // the dispatcher without holding the device event thread.
        Application.Current.Dispatcher.Invoke(async () =>
        {
            GaugeData = flowRate;
            if (flowRate > 1f && TrainingTimer.IsRunning == false)
            {
                TrainingTimer.Start();
                StartTime = DateTime.Now;
                HasTrulyStarted = true;
            }

            if (flowRate <= 1f && TrainingTimer.IsRunning == false)
                GaugePrompt = GaugePromptEnum.StartBlowing;

            // Samples are kept only while the timer runs and its seconds stay under TestDuration;
            // with a duration of 10, samples come from seconds 0 through 9.
            if (TrainingTimer.IsRunning && TrainingTimer.Elapsed.Seconds < TestDuration)
            {
                TimeRemaining = TestDuration - TrainingTimer.Elapsed.Seconds;
                _tutorialFlows.Add(flowRate);
            }

            // The run ends on the first sample after the elapsed seconds reach TestDuration; after
            // unsubscribing, no more samples reach this handler.
            if (TrainingTimer.Elapsed.Seconds > TestDuration - 1)
            {
                HasTrulyStarted = false;
                TrainingTimer.Stop();
                TrainingTimer.Reset();
                MeldedexSdk.Meldedex?.StopTest();
                UnsubscribeFromMeldedexEvents();
                TimeRemaining = 0;
                ElapsedMilliseconds = 0f;
                GaugeData = 0f;
                GaugePrompt = GaugePromptEnum.StopBlowing;

                if (HasEnoughInARow(_tutorialFlows))
                {
                    GaugePrompt = GaugePromptEnum.Goodjob;
                }
                else
                {
                    // Without a long enough run, the average flow picks the advice: below 3 asks
                    // to exhale harder, otherwise softer.
                    GaugePrompt = _tutorialFlows.Sum() / _tutorialFlows.Count < 3f ? GaugePromptEnum.ExhaleHarder : GaugePromptEnum.ExhaleSofter;
                }

                ShowStopSign = true;
                SoundService.Instance.Play(SoundsEnum.TestSuccess);
                await Task.Delay(2000); //delay to display the stop sign/message, for tutorial display purposes
                ShowStopSign = false;
                ShowRetryButton = true;
            }
        });
    }

    //Determine the quantity of valid scores within a row within the tutorial
    private bool HasEnoughInARow(List<float> flows)
    {
        int total = 0;
        foreach (var f in flows)
        {
            if (f >= Consts.GaugeDataLow && f <= Consts.GaugeDataHigh)
            {
                total++;
                // For a TestDuration of 10 the threshold is 50 consecutive samples between
                // GaugeDataLow and GaugeDataHigh inclusive; any sample outside that band restarts
                // the count at zero.
                if (total >= TestDuration * TimeToSpendInGreenInS)
                {
                    return true;
                }
            }
            else
            {
                total = 0;
            }
        }
        return false;
    }
}
