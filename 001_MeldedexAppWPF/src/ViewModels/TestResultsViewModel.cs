/*
 * Drives the results page shown after a breath test. The view model is built with the raw score,
 * and Initialize must be called once the page appears: it restarts the shared purge countdown and
 * shows its text, schedules when a retry may be offered, plays the success sound, stores the
 * result either as a normal breath test or as a quality-control test, and then listens for device
 * updates. Unsubscribe undoes the subscriptions and stops the retry timer. The static
 * NavigationServiceContext and ScoreService are shared with other pages, and TestScoreViewModel
 * formats the score next to the stored attempts.
 */
using Meldedex.App.WPF.Services;
using Meldedex.App.WPF.Services.BreatheTest;
using Meldedex.App.WPF.Services.Navigation;
using Meldedex.App.WPF.Services.QualityControl;
using Meldedex.App.WPF.Services.Report;
using Meldedex.App.WPF.Services.Sound;
using Meldedex.Common.Constants;
using Meldedex.Common.Enums;
using Meldedex.Common.Resources.Languages;
using Meldedex.Logging;
using Meldedex.Sdk;
using Meldedex.Sdk.Interfaces;
using Timer = System.Timers.Timer;
namespace Meldedex.App.WPF.ViewModels;

public partial class TestResultsViewModel : ViewModelBase
{
    private bool _readyForTest;
    private bool _canRetry;
    private bool _showUserManualPrompt;
    private readonly IBreathTestService _testService;
    private readonly IQualityControl _qualityControlService;
    private readonly ISoundService _soundService;
    private readonly INavigationService _navigationService;
    private readonly IMeldedexSdk _meldedexSdk;
    private string _purgingText;
    private Timer _timerRepeat;

    public TestScoreViewModel ScoreViewModel { get; }

    public string PurgingText
    {
        get { return _purgingText; }
        set { SetProperty(ref _purgingText, value); }
    }
    
    public bool ReadyForTest
    {
        get { return _readyForTest; }
        set { SetProperty(ref _readyForTest, value); }
    }

    public bool CanRetry
    {
        get { return _canRetry; }
        set { SetProperty(ref _canRetry, value); }
    }

    public bool ShowUserManualPrompt
    {
        get { return _showUserManualPrompt; }
        private set { SetProperty(ref _showUserManualPrompt, value); }
    }

    /// <summary>
    /// QC mode is derived from the shared context on each read, not stored, so it follows whatever
    /// user name the context holds.
    /// </summary>
    public bool IsQcTest => !string.IsNullOrEmpty(NavigationServiceContext.QCUserName);

    public TestResultsViewModel(IBreathTestService testService, IQualityControl qualityControlService, ISoundService soundService, INavigationService navigationService, IMeldedexSdk meldedexSdk, short score)
    {
        _navigationService = navigationService;
        _testService = testService;
        _qualityControlService = qualityControlService;
        _soundService = soundService;
        _meldedexSdk = meldedexSdk;
        ScoreViewModel = new TestScoreViewModel(score);
    }

    public void Initialize()
    {
        // The shared countdown is set to 30 before the timer manager starts, so the purge text
        // counts down from that value on this page.
        NavigationServiceContext.PurgeTimer = 30;
        NavigationServiceContext.TimerManager.OnPurgeTimerTick += OnPurgeTimerTick;
        NavigationServiceContext.TimerManager.Start();

        // Called directly once so the purge text is filled before the first tick; its parameters
        // default to null for this call.
        OnPurgeTimerTick();

        if (ScoreService.CanRetry())
        {
            _timerRepeat = new Timer();
            // 240000 ms is four minutes; AutoReset false makes the timer fire only once.
            _timerRepeat.Interval = 240000; //4mins until it's available post test.
            _timerRepeat.AutoReset = false;
            // System.Timers.Timer raises Elapsed on a thread-pool thread; the result still needs
            // ReadyForTest, which in this class only device updates set, so retry stays off until
            // the device reports it can test.
            _timerRepeat.Elapsed += (_, _) =>
            {
                CanRetry = ReadyForTest && ScoreService.CanRetry();
            };
            
            _timerRepeat.Start();
        }

        _soundService.Play(SoundsEnum.TestSuccess);

        // A non-null user name takes the quality-control path: the score is saved as a positive QC
        // test, and the manual prompt appears when two qualified users have failed in a row.
        if (NavigationServiceContext.QCUserName == null)
        {
            _testService.SaveBreathTestInDb(ScoreViewModel.OriginalScore, NavigationServiceContext.TestType);
            LoggerService.LogDebug("TestResultsView - Breathe test results saved to database.");
        }
        else
        {
            
            LoggerService.LogDebug("TestResultsView - Quality Control test detected.");
            _qualityControlService.SaveQualityControlTest(NavigationServiceContext.QCUserName, ScoreViewModel.OriginalScore, QualityControlTestType.Positive);
            ShowUserManualPrompt = _qualityControlService.HaveTwoQualifiedUsersConsecutivelyFailed();
            LoggerService.LogDebug("TestResultsView - Quality Control test results saved to database.");
        }

        // Subscribed last, after the result is saved, so device updates only begin changing
        // ReadyForTest and CanRetry once initialization is done.
        _meldedexSdk.CurrentMeldedexUpdated += MeldedexDeviceUpdated;
    }

    public void Unsubscribe()
    {
        _meldedexSdk.CurrentMeldedexUpdated -= MeldedexDeviceUpdated;
        NavigationServiceContext.TimerManager.OnPurgeTimerTick -= OnPurgeTimerTick;
        // _timerRepeat is null when no retry was possible during Initialize, hence the
        // null-conditional stop.
        _timerRepeat?.Stop();
    }

    /// <summary>
    /// Device events may come from another thread, so the update is marshalled to the UI
    /// dispatcher; with no device ReadyForTest is false and CanRetry with it, and when a device can
    /// test, CanRetry follows ScoreService without waiting for the four-minute timer.
    /// </summary>
    private void MeldedexDeviceUpdated(object sender, MeldedexEventArgs e)
    {
        Application.Current.Dispatcher.Invoke(() =>
        {
            ReadyForTest = _meldedexSdk.Meldedex?.CanPerformTests() ?? false;
            CanRetry = ReadyForTest && ScoreService.CanRetry();
        });
    }

    private void OnPurgeTimerTick(object sender = null, EventArgs e = null)
    {
        Application.Current.Dispatcher.Invoke(() =>
        {
            PurgingText = I18N.FormattedString("PurgingXSeconds", NavigationServiceContext.PurgeTimer);
        });
    }

    [RelayCommand]
    private void Exit()
    {
        // Score state is reset before leaving whichever page follows; a QC session returns to the
        // QC page, otherwise the dashboard.
        ScoreService.ResetForTest();
        string navigateTo = string.IsNullOrEmpty(NavigationServiceContext.QCUserName) ? "DashboardPage" : "QualityControlPage";
        LoggerService.LogDebug("TestResultsView - Exit button clicked. Navigating to " + navigateTo);
        _navigationService.GoTo(navigateTo);
    }
    
    [RelayCommand]
    private void PreviewReportPdf()
    {
        // The preview receives the current time, not the time the test ran.
        ReportService.PreviewReport(DateTime.Now, ScoreViewModel);
    }

}

/// <summary>
/// Wraps one score: DisplayScore clamps it to 5 through 300, with flags telling when clamping
/// happened, while up to three attempts and their mean are read from ScoreService.
/// </summary>
public class TestScoreViewModel : ViewModelBase
{
    private readonly int _originalScore;
    private HorizontalAlignment _scoreLabelHorizontalAlignment = HorizontalAlignment.Center;

    public TestScoreViewModel(int originalScore)
    {
        _originalScore = originalScore;
    }

    public HorizontalAlignment ScoreLabelHorizontalAlignment
    {
        get { return _scoreLabelHorizontalAlignment; }
        set { SetProperty(ref _scoreLabelHorizontalAlignment, value); }
    }

    public int OriginalScore
    {
        get { return _originalScore; }
    }

    public int DisplayScore
    {
        get
        {
            // For example 412 shows as 300 with IsScoreGreaterThanMax true, 3 shows as 5 with
            // IsScoreLessThanMin true, and 120 shows unchanged.
            if (_originalScore > 300)
            {
                return 300;
            }
            else if (_originalScore < 5)
            {
                return 5;
            }
            
            return _originalScore;
        }
    }

    public bool IsScoreGreaterThanMax
    {
        get
        {
            return _originalScore > 300;
        }
    }
    
    public bool IsScoreLessThanMin
    {
        get
        {
            return _originalScore < 5;
        }
    }

    /// <summary>
    /// An index past the stored attempts yields an empty string; with two attempts Test3Score is ""
    /// and Test3ScoreVisible is Collapsed.
    /// </summary>
    public string GetScoreString(int index) =>
        ScoreService.Scores.Count > index ? ScoreService.Scores[index].ToString() : "";

    public Visibility GetScoreVisibility(int index) =>
        GetScoreString(index) != "" ? Visibility.Visible : Visibility.Collapsed;

    /// <summary>
    /// ValidScores(true) is treated as a set of attempt indexes: listed attempts get the AccentGrey
    /// resource brush, all others red.
    /// </summary>
    public Brush GetScoreColor(int index) =>
        ScoreService.ValidScores(true).Contains(index) ? Application.Current.Resources["AccentGrey"] as Brush : Brushes.Red;

    public string Test1Score => GetScoreString(0);
    public Brush Test1ScoreColor => GetScoreColor(0);
    public Visibility Test1ScoreVisible => GetScoreVisibility(0);

    public string Test2Score => GetScoreString(1);
    public Brush Test2ScoreColor => GetScoreColor(1);
    public Visibility Test2ScoreVisible => GetScoreVisibility(1);

    public string Test3Score => GetScoreString(2);
    public Brush Test3ScoreColor => GetScoreColor(2);
    public Visibility Test3ScoreVisible => GetScoreVisibility(2);

    public string MeanScore
    {
        get
        {
            // ValidScores(false) supplies the values to average; an empty list returns "" first
            // because Average throws on an empty sequence. Scores 20, 25 and 26 average 23.666…,
            // shown as "23.7"; Math.Round rounds halves to even, and ToString uses the current
            // culture's decimal separator.
            var validScores = ScoreService.ValidScores(false);
            if (validScores.Count == 0)
                return "";
            return Math.Round(validScores.Average(), 1).ToString();
        }
    }

    /// <summary>
    /// The mean row is hidden exactly when no valid score exists.
    /// </summary>
    public Visibility MeanScoreVisible => MeanScore != "" ? Visibility.Visible : Visibility.Collapsed;
}
