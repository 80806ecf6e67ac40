using CommunityToolkit.Mvvm.Input;
using Meldedex.App.WPF.Services;
using Meldedex.App.WPF.Services.BreatheTest;
using Meldedex.App.WPF.Services.Navigation;
using Meldedex.App.WPF.Services.Sound;
using Meldedex.Common.Enums;
using Meldedex.Logging;
using Meldedex.Sdk;
using Meldedex.Sdk.Interfaces;
using System.Windows;

namespace Meldedex.App.WPF.ViewModels;

public partial class TestErrorViewModel : ViewModelBase
{
    private readonly IMeldedexSdk _meldedexSdk;
    private readonly ISoundService _soundService;
    private readonly IBreathTestService _testService;
    private readonly INavigationService _navigationService;

    public TestErrorViewModel(
        IMeldedexSdk meldedexSdk,
        ISoundService soundService,
        IBreathTestService testService,
        INavigationService navigationService)
    {
        _meldedexSdk = meldedexSdk;
        _soundService = soundService;
        _testService = testService;
        _navigationService = navigationService;
    }

    public string ErrorCode => NavigationServiceContext.Error_code;

    public string ErrorMessage => NavigationServiceContext.Error_message;

    private bool _readyForTest;

    public bool ReadyForTest
    {
        get => _readyForTest;
        set => SetProperty(ref _readyForTest, value);
    }

    /// <summary>
    /// Each call saves the error to the database when a device is connected and adds another
    /// handler. Every call must be paired with Unsubscribe, or updates run more than once and the
    /// handler keeps this view model alive.
    /// </summary>
    public void Initialize()
    {
        LoggerService.LogInfo("TestErrorView page loaded.");

        _soundService.Play(SoundsEnum.TestFailure);

        var meldedex = _meldedexSdk.Meldedex;
        // The initial state comes from the ReadyForTest flag. Later updates come from
        // CanPerformTests. With no current device, testing is reported as not ready.
        ReadyForTest = meldedex?.ReadyForTest ?? false;

        // An error is saved against the connected device, so none is saved without one.
        if (meldedex != null)
            _testService.SaveTestErrorToDb();

        _meldedexSdk.CurrentMeldedexUpdated += MeldedexDeviceUpdated;
    }

    public void Unsubscribe()
    {
        _meldedexSdk.CurrentMeldedexUpdated -= MeldedexDeviceUpdated;
    }

    [RelayCommand]
    private void Exit()
    {
        // A set QC user name means the error came from quality control, so Exit returns there.
        // Otherwise it goes to the dashboard.
        var nextRef = string.IsNullOrEmpty(NavigationServiceContext.QCUserName) ? "DashboardPage" : "QualityControlPage";
        LoggerService.LogDebug("TestErrorView - Exit button clicked. Navigating to " + nextRef);
        _navigationService.GoTo(nextRef);
    }

    private void MeldedexDeviceUpdated(object? sender, MeldedexEventArgs e)
    {
        // Device events may arrive off the UI thread. Invoke runs the update on the dispatcher and
        // blocks the sender until it finishes.
        Application.Current.Dispatcher.Invoke(() =>
        {
            // With no current device, testing is reported as not ready.
            ReadyForTest = _meldedexSdk.Meldedex?.CanPerformTests() ?? false;
        });
    }
}
