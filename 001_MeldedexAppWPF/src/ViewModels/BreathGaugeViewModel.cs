/*
 * Drives the live breath gauge during a blowing test. The device SDK raises flow-rate and error
 * events, and these are marshalled onto the UI thread to update the gauge value, the countdown,
 * the feedback prompt and the sounds. Setting TestType resets the view model and subscribes to
 * device events again. A flow sample with no time remaining, or any device error, detaches the
 * handlers and moves on, either to the stop-exhaling view or to the error view. A shared lock and
 * the global error flag stop flow samples that arrive late from acting after an error.
 */
using System;
using System.Diagnostics;
using System.Windows;
using CommunityToolkit.Mvvm.Input;
using Meldedex.App.WPF.Services;
using Meldedex.App.WPF.Services.Navigation;
using Meldedex.App.WPF.Services.Sound;
using Meldedex.Common.Constants;
using Meldedex.Common.Enums;
using Meldedex.Device.Windows;
using Meldedex.Logging;
using Meldedex.Sdk;
using Meldedex.Sdk.Interfaces;

namespace Meldedex.App.WPF.ViewModels;

public class BreathGaugeViewModel : ViewModelBase
{

    #region Constructors

    /// <summary>
    /// Assigning TestType through its property runs OnTestTypeChanged, which resets state and
    /// subscribes to device events. With the green-sound setting on, sound can play from the first
    /// sample; otherwise it waits 2000 ms.
    /// </summary>
    public BreathGaugeViewModel(TestType testType, IMeldedexSdk meldedexSdk)
    {
        MeldedexSdk = meldedexSdk;
        TestType = testType;
        _timeToWaitForSoundInMs = Properties.Settings.Default.PlayGreenSound ? 0 : DefaultTimeToWaitForSoundInMs;
    }

    /// <summary>
    /// TutorialTestType is assigned before TestType so that the reset triggered by the TestType
    /// setter already computes TestDuration from the tutorial type.
    /// </summary>
    public BreathGaugeViewModel(TestType mainTestType, TestType tutorialTestType, IMeldedexSdk meldedexSdk)
    {
        MeldedexSdk = meldedexSdk;
        TutorialTestType = tutorialTestType;
        TestType = mainTestType;
        _timeToWaitForSoundInMs = Properties.Settings.Default.PlayGreenSound ? 0 : DefaultTimeToWaitForSoundInMs;
    }

    /// <summary>
    /// Countdown length in seconds. Training uses 10 when its tutorial type is TenSecond and 6
    /// otherwise, SixSecond uses 6, and every other type, including QualityControl and TenSecond,
    /// ends up at 10.
    /// </summary>
    public int TestDuration
    {
        get
        {
            switch (TestType)
            {
                case TestType.Training:
                    return TutorialTestType == TestType.TenSecond ? 10 : 6;
                case TestType.SixSecond:
                    return 6;
                case TestType.QualityControl:
                    break;
                case TestType.TenSecond:
                    break;
                default:
                    return 10;
            }

            return 10;
        }
    }

    #endregion



    #region Properties

    public int TimeRemaining
    {
        get => _timeRemaining;
        set => SetProperty(ref _timeRemaining, value);
    }

    public float ElapsedMilliseconds
    {
        get => _elapsedMilliseconds;
        set => SetProperty(ref _elapsedMilliseconds, value);
    }

    public TestType TestType
    {
        get => _testType;
        set
        {
            if (SetProperty(ref _testType, value)) OnTestTypeChanged();
        }
    }

    public TestType TutorialTestType
    {
        get => _tutorialTestType;
        set
        {
            // For Training, TestDuration depends on the tutorial type, so the countdown is
            // recomputed whenever that type changes.
            if (SetProperty(ref _tutorialTestType, value)) TimeRemaining = TestDuration;
        }
    }

    public string UserName
    {
        get => _userName;
        set => SetProperty(ref _userName, value);
    }

    public float GaugeData
    {
        get => _gaugeData;
        set
        {
            if (SetProperty(ref _gaugeData, value)) OnGaugeDataChanged();
        }
    }

    public GaugePromptEnum GaugePrompt
    {
        get => _gaugePrompt;
        set => SetProperty(ref _gaugePrompt, value);
    }

    public bool ShowStopSign
    {
        get => _showStopSign;
        set => SetProperty(ref _showStopSign, value);
    }

    public bool ShowIncentiveScreen
    {
        get => _showIncentiveScreen;
        set => SetProperty(ref _showIncentiveScreen, value);
    }

    public bool ShowRetryButton
    {
        get => _showRetryButton;
        set => SetProperty(ref _showRetryButton, value);
    }

    #endregion



    #region Variables

    /// <summary>
    /// The SDK's Meldedex device may be null, and every use in this class checks for that before
    /// starting a test or touching events.
    /// </summary>
    protected readonly IMeldedexSdk MeldedexSdk;

    /// <summary>
    /// Only read here: a Training test plays sound only while this timer runs, and the prompt stops
    /// updating once its elapsed seconds reach TestDuration.
    /// </summary>
    protected readonly Stopwatch TrainingTimer = new();

    /// <summary>
    /// Origin for the elapsed time computed in OnGaugeDataChanged. It is set when the test starts
    /// and set again when real exhalation is first detected.
    /// </summary>
    protected DateTime StartTime = DateTime.MinValue;

    protected bool HasTrulyStarted = false;

    private const int DefaultTimeToWaitForSoundInMs = 2000;

    private int _timeRemaining;

    private float _elapsedMilliseconds;

    private TestType _testType;

    private TestType _tutorialTestType;

    private string _userName;

    private float _gaugeData;

    private bool _showStopSign;

    private bool _showIncentiveScreen;

    private bool _showRetryButton;

    private readonly int _timeToWaitForSoundInMs;

    /// <summary>
    /// Serialises the flow-rate and error callbacks, so an error and a flow sample are never
    /// processed at the same time.
    /// </summary>
    private readonly object _eventLock = new();

    private GaugePromptEnum _gaugePrompt = GaugePromptEnum.StartBlowing;

    #endregion



    #region MeldedexService

    /// <summary>
    /// Returns the view model to its pre-test state. Handlers are detached last, so a following
    /// SubscribeToMeldedexEvents never leaves a handler attached twice.
    /// </summary>
    public void Reset()
    {
        SoundService.Instance.StopAll();

        TrainingTimer.Stop();
        TrainingTimer.Reset();

        GaugePrompt = GaugePromptEnum.StartBlowing;
        ShowRetryButton = false;
        NavigationServiceContext.IsErrorOccurred = false;
        TimeRemaining = TestDuration;

        SetUserName();

        UnsubscribeFromMeldedexEvents();
    }

    public virtual void StartTest()
    {
        // The async start is not awaited. StartTime is only provisional until the first strong
        // flow sample sets it again.
        MeldedexSdk.Meldedex?.StartTestAsync(TestType);
        HasTrulyStarted = false;
        StartTime = DateTime.Now;
    }

    protected virtual void SubscribeToMeldedexEvents()
    {
        if (MeldedexSdk.Meldedex == null) return;
        // Only the three timed test types listen to the device here; Training subscribes to
        // nothing unless a derived class overrides this method.
        switch (TestType)
        {
            case TestType.SixSecond:
            case TestType.TenSecond:
            case TestType.QualityControl:
                MeldedexSdk.Meldedex.TestFlowRate += CurrentMeldedex_TestFlowRate;
                MeldedexSdk.Meldedex.MeldedexError += CurrentMeldedex_Meldedex_Error;
                break;
        }
    }

    protected virtual void UnsubscribeFromMeldedexEvents()
    {
        if (MeldedexSdk.Meldedex == null) return;
        MeldedexSdk.Meldedex.TestFlowRate -= CurrentMeldedex_TestFlowRate;
        MeldedexSdk.Meldedex.MeldedexError -= CurrentMeldedex_Meldedex_Error;
    }

    protected void OnTestTypeChanged()
    {
        LoggerService.LogInfo($"TestType - {TestType}.");

        // Reset detaches the handlers before they are added again, so repeated type changes or
        // retries leave exactly one handler per event.
        Reset();
        SubscribeToMeldedexEvents();
    }

    private void SetUserName()
    {
        switch (TestType)
        {
            case TestType.SixSecond:
            case TestType.TenSecond:
            case TestType.QualityControl:
                UserName = NavigationServiceContext.QCUserName;
                // The name gets a trailing space unless it is empty.
                if (UserName != string.Empty) UserName = NavigationServiceContext.QCUserName + " ";
                break;
        }
    }

    #endregion


    private RelayCommand _retryCommand;

    public IRelayCommand RetryCommand => _retryCommand ??= new RelayCommand(Retry);

    private void Retry()
    {
        // TestType has not changed, so its setter would not run the reset; the reset and
        // resubscription are called directly before the test starts again.
        OnTestTypeChanged();
        StartTest();
    }

    private void CurrentMeldedex_TestFlowRate(object sender, MeldedexEventTestFlowRateArgs e)
    {
        LoggerService.LogDebug($"TestFlowRate: {e.Rate}.");

        lock (_eventLock)
        {
            // Once an error has been recorded, any further flow samples are dropped.
            if (NavigationServiceContext.IsErrorOccurred) return;

            Application.Current.Dispatcher.Invoke(() =>
            {
                GaugeData = e.Rate;
                TimeRemaining = e.TimeRemaining;
                // A rate above 1.0 counts as real exhalation. StartTime is moved back by 100 ms,
                // so the elapsed time at this sample is about 100 ms rather than 0.
                if (GaugeData > 1.0 && !HasTrulyStarted)
                {
                    StartTime = DateTime.Now.Subtract(TimeSpan.FromMilliseconds(100));
                    HasTrulyStarted = true;
                }


                // The device's own countdown ends the test; the rate from this last sample has
                // already been applied to the gauge.
                if (e.TimeRemaining <= 0)
                {
                    NavigateToEndTestView();
                }
            });
        }
    }



    private void CurrentMeldedex_Meldedex_Error(object sender, MeldedexEventErrorArgs e)
    {
        LoggerService.LogError($"MeldedexError: {e.ErrorCode}.");

        lock (_eventLock)
        {

            // Detaching first stops new callbacks, and the IsErrorOccurred flag makes any flow
            // sample already waiting on the lock return early.
            UnsubscribeFromMeldedexEvents();
            var errorInfo = ErrorCodeService.GetErrorInfo(e.ErrorCode);
            NavigationServiceContext.Error_code = errorInfo.ErrorCode;
            NavigationServiceContext.Error_message = errorInfo.ErrorMessage;
            NavigationServiceContext.IsErrorOccurred = true;
            NavigationServiceContext.TestType = TestType;


            Application.Current.Dispatcher.Invoke(NavigateToEndTestView);
        }
    }

    private void NavigateToEndTestView()
    {
        // Both branches detach the handlers, so reaching this from either callback leaves the
        // device with no listeners from this view model.
        if (NavigationServiceContext.IsErrorOccurred)
        {
            UnsubscribeFromMeldedexEvents();
            NavigateToErrorView();
        }
        else
        {
            // The gauge is zeroed so it does not keep showing the last rate, and the test type is
            // stored for the next view.
            GaugeData = 0;
            UnsubscribeFromMeldedexEvents();


            SoundService.Instance.StopAll();
            NavigationServiceContext.TestType = TestType;
            NavigationService.Instance.GoTo(ViewPageTypes.StopExhalingView);
        }
    }

    protected virtual void OnGaugeDataChanged()
    {
        // This work is queued on the UI thread, so elapsed time is measured when the queued work
        // runs, not when the rate arrived. With the 2000 ms wait, sound plays only for samples
        // handled more than 2 s after StartTime, and a Training test also needs TrainingTimer
        // running.
        Application.Current.Dispatcher.BeginInvoke((Action)(() =>
        {
            var elapsed = DateTime.Now.Subtract(StartTime).TotalMilliseconds;
            if (_showIncentiveScreen && HasTrulyStarted)
            {
                ElapsedMilliseconds = (float)elapsed;
            }

            if (elapsed > _timeToWaitForSoundInMs &&
                (TestType != TestType.Training || TrainingTimer.IsRunning))
                SoundService.Instance.Play(GaugeData);
        }));

        // Once the training timer reaches the test length, the prompt stays at its last value.
        if (TrainingTimer.Elapsed.Seconds >= TestDuration) return;

        // A rate below Consts.GaugeDataLow asks the user to exhale harder and a rate above
        // Consts.GaugeDataHigh asks for softer; anything in between, bounds included, counts as
        // Good.
        if (GaugeData < Consts.GaugeDataLow)
            GaugePrompt = GaugePromptEnum.ExhaleHarder;
        else if (GaugeData > Consts.GaugeDataHigh)
            GaugePrompt = GaugePromptEnum.ExhaleSofter;
        else
            GaugePrompt = GaugePromptEnum.Good;
    }
}
