/*
 * Runs a five-step tutorial. TutorialIndex moves between 1 and 5 through the Back and Next
 * commands, and each change is followed by UpdateContent, which derives button visibility, the
 * illustration path and which steps are highlighted. The last step shows the breath gauge and,
 * when a device is connected, starts a practice run through the gauge's retry command; leaving
 * that step through Back or Exit resets the gauge and stops the device test. TrainOnSixSecondTest
 * switches the gauge between the six- and ten-second test types.
 */
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using Meldedex.App.WPF.Services.Navigation;
using Meldedex.Common.Resources.Languages;
using Meldedex.Logging;
using Meldedex.Sdk;
using Meldedex.Sdk.Interfaces;
using static Meldedex.App.WPF.Services.Navigation.NavigationService;

namespace Meldedex.App.WPF.ViewModels;

/// <summary>
/// One tutorial step with a fixed index and texts; IsActive is its only value that changes and
/// notifies the view.
/// </summary>
public class TutorialStep : ObservableObject
{
    private bool _isActive;

    public TutorialStep(int index, string stepTitle, string stepText)
    {
        Index = index;
        StepTitle = stepTitle;
        StepText = stepText;
    }

    public int Index { get; }

    public string StepTitle { get; }

    public string StepText { get; }

    public bool IsActive
    {
        get { return _isActive; }
        set { SetProperty(ref _isActive, value); }
    }
}

public partial class TutorialViewModel : ViewModelBase
{
    private readonly IMeldedexSdk _meldedexSdk;
    private readonly INavigationService _navigationService;
    private const int MinStepIndex = 1;
    private const int MaxStepIndex = 5;
    /// <summary>
    /// Path prefix for illustrations; UpdateContent appends the index and ".png", so step 3 uses
    /// ".../TutStep3.png".
    /// </summary>
    private const string ImageSource = "../../Resources/Images/Tutorial/TutStep";
    private bool _showBack;
    private bool _showNext;
    private bool _showBreathGauge;
    private int _tutorialIndex;
    private bool _trainOnSixSecondTest;

    /// <summary>
    /// The localized strings are captured once, when the view model is built.
    /// </summary>
    public List<TutorialStep> Steps { get; } = new List<TutorialStep>
    {
        new (1, I18N.LocalString("Step1"), I18N.LocalString("PredefinedInstructionText1")),
        new (2, I18N.LocalString("Step2"), I18N.LocalString("PredefinedInstructionText2")),
        new (3, I18N.LocalString("Step3"), I18N.LocalString("PredefinedInstructionText3")),
        new (4, I18N.LocalString("Step4"), I18N.LocalString("PredefinedInstructionText4")),
        new (5, I18N.LocalString("Step5"), I18N.LocalString("PredefinedInstructionText5"))
    };

    private string _illustrationSource = string.Empty;

    public TutorialViewModel(IMeldedexSdk meldedexSdk, INavigationService navigationService)
    {
        _meldedexSdk = meldedexSdk;
        _navigationService = navigationService;
        // The gauge starts on the ten-second type, matching the default false of
        // TrainOnSixSecondTest.
        BreathGauge = new TutorialBreathGaugeViewModel(TestType.TenSecond, meldedexSdk);
        TutorialIndex = MinStepIndex;
        UpdateContent();
    }

    public TutorialBreathGaugeViewModel BreathGauge { get; }

    public bool TrainOnSixSecondTest
    {
        get { return _trainOnSixSecondTest; }
        set
        {
            // The gauge's type changes only when the value actually changes, because SetProperty
            // returns false for an equal value.
            if (SetProperty(ref _trainOnSixSecondTest, value))
            {
                BreathGauge.TutorialTestType = TrainOnSixSecondTest ? TestType.SixSecond : TestType.TenSecond;
            }
        }
    }

    public int TutorialIndex
    {
        get { return _tutorialIndex; }
        // The setter only stores and notifies; callers must run UpdateContent afterwards to
        // refresh the dependent flags.
        set { SetProperty(ref _tutorialIndex, value); }
    }

    public bool ShowBreathGauge
    {
        get { return _showBreathGauge; }
        set { SetProperty(ref _showBreathGauge, value); }
    }

    public bool ShowBack
    {
        get { return _showBack; }
        set { SetProperty(ref _showBack, value); }
    }

    public bool ShowNext
    {
        get { return _showNext; }
        set { SetProperty(ref _showNext, value); }
    }

    public string IllustrationSource
    {
        get { return _illustrationSource; }
        set { SetProperty(ref _illustrationSource, value); }
    }

    private void UpdateContent()
    {
        ShowBreathGauge = TutorialIndex == MaxStepIndex;
        ShowBack = TutorialIndex > MinStepIndex;
        ShowNext = TutorialIndex < MaxStepIndex;
        IllustrationSource = ImageSource + TutorialIndex + ".png";

        foreach (var step in Steps)
        {
            // Steps up to and including the current index are active; at index 3, steps 1 to 3 are
            // highlighted.
            step.IsActive = step.Index <= TutorialIndex;
        }
    }

    [RelayCommand]
    private void Back()
    {
        LoggerService.LogDebug($"Tutorial - Back button clicked. TutorialIndex: {TutorialIndex}");
        // The command does not clamp the index; the 1 to 5 range relies on ShowBack and ShowNext
        // being false at the ends. Leaving step 5 first stops the running practice.
        if (TutorialIndex == MaxStepIndex)
        {
            LoggerService.LogInfo("Tutorial - Stopping test at step 5.");
            StopTest();
        }
        TutorialIndex -= 1;
        UpdateContent();
        LoggerService.LogDebug($"Tutorial content updated for new index {TutorialIndex}.");
    }

    [RelayCommand]
    private void Next()
    {
        LoggerService.LogDebug($"Tutorial - Next button clicked. TutorialIndex: {TutorialIndex}");
        TutorialIndex += 1;
        UpdateContent();
        // UpdateContent runs first so the gauge is visible before the practice starts; without a
        // device no run is started.
        if (TutorialIndex == MaxStepIndex && _meldedexSdk.Meldedex != null)
        {
            BreathGauge.RetryCommand.Execute(null);
            LoggerService.LogInfo("Tutorial - Setting test type to Training at step 4.");
        }
    }

    [RelayCommand]
    private void Exit()
    {
        LoggerService.LogDebug("Tutorial - Exit button clicked. Navigating to DashboardPage.");
        // Exit stops the test only when a device is present, whereas Back calls StopTest
        // regardless and relies on its null-conditional stop.
        if (TutorialIndex == MaxStepIndex && _meldedexSdk.Meldedex != null)
        {
            StopTest();
        }

        _navigationService.GoTo("DashboardPage");
    }

    private void StopTest()
    {
        BreathGauge.Reset();
        _meldedexSdk.Meldedex?.StopTest();
    }
}
