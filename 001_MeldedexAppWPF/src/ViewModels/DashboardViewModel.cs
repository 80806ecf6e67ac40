/*
 * Backs the dashboard. It keeps a bottom status message up to date and enables the tutorial and
 * test buttons according to the connected device. The constructor attaches handlers to SDK device
 * updates, Bluetooth state changes and the purge timer, and OnViewUnloaded detaches the same
 * three. OnViewUnloaded must be called when the view goes away, or those sources keep referencing
 * this view model. Starting a test first checks for purging, then for credits or license days,
 * before navigating to the breath test.
 */
using System;
using System.Windows;
using CommunityToolkit.Mvvm.Input;
using Meldedex.App.WPF.Controls;
using Meldedex.App.WPF.Services;
using Meldedex.App.WPF.Services.Navigation;
using Meldedex.App.WPF.Views;
using Meldedex.Common;
using Meldedex.Common.Resources.Languages;
using Meldedex.Device.Windows;
using Meldedex.Logging;
using Meldedex.Sdk;
using Meldedex.Sdk.Interfaces;

namespace Meldedex.App.WPF.ViewModels;

public class DashboardViewModel : ViewModelBase
{
    private readonly IBluetoothService _bluetoothService;
    private readonly IMeldedexSdk _meldedexSdk;
    private readonly INavigationService _navigationService;

    private RelayCommand _tutorialCommand;

    private RelayCommand _standardTestCommand;

    private RelayCommand _shortTestCommand;

    public string BottomMessage
    {
        get => _bottomMessage;
        set
        {
            _bottomMessage = value;
            OnPropertyChanged(nameof(BottomMessage));
        }
    }

    private string _bottomMessage = "";

    #region Construction

    /// <summary>
    /// The message is computed once here so it is correct before any event arrives.
    /// </summary>
    public DashboardViewModel(IBluetoothService bluetoothService, IMeldedexSdk meldedexSdk,
        INavigationService navigationService)
    {
        _navigationService = navigationService;
        _meldedexSdk = meldedexSdk;
        _meldedexSdk.CurrentMeldedexUpdated += OnMeldedexEvent;

        _bluetoothService = bluetoothService;
        bluetoothService.OnBluetoothStateChanged += OnBluetoothStateChanged;

        NavigationServiceContext.TimerManager.OnPurgeTimerTick += OnPurgeTimerTick;

        UpdateBottomMessage();
    }

    public void OnViewUnloaded()
    {
        _meldedexSdk.CurrentMeldedexUpdated -= OnMeldedexEvent;
        _bluetoothService.OnBluetoothStateChanged -= OnBluetoothStateChanged;

        NavigationServiceContext.TimerManager.OnPurgeTimerTick -= OnPurgeTimerTick;
    }

    #endregion

    #region Events

    /// <summary>
    /// A device change can alter the command predicates, so all three commands re-query CanExecute
    /// on the UI thread along with the message refresh.
    /// </summary>
    private void OnMeldedexEvent(object sender, MeldedexEventArgs e)
    {
        Application.Current.Dispatcher.Invoke(() =>
        {
            UpdateBottomMessage();

            ShortTestCommand.NotifyCanExecuteChanged();
            StandardTestCommand.NotifyCanExecuteChanged();
            TutorialCommand.NotifyCanExecuteChanged();
        });
    }

    private void OnBluetoothStateChanged(object sender, bool state)
    {
        Application.Current.Dispatcher.Invoke(UpdateBottomMessage);
    }

    /// <summary>
    /// Refreshes the message so the purging text shows the current
    /// NavigationServiceContext.PurgeTimer value.
    /// </summary>
    private void OnPurgeTimerTick(object? sender = null, EventArgs? e = null)
    {
        UpdateBottomMessage();
    }

    #endregion

    #region Command Handling

    public IRelayCommand TutorialCommand => _tutorialCommand ?? (_tutorialCommand = new RelayCommand(Tutorial, CanStartTutorial));

    private void Tutorial()
    {
        LoggerService.LogInfo("DashboardView - Navigating to Tutorial.");
        _navigationService.GoTo(ViewPageTypes.Tutorial);
    }

    public IRelayCommand StandardTestCommand => _standardTestCommand ?? (_standardTestCommand = new RelayCommand(StandardTest, CanStartTest));

    private void StandardTest()
    {
        LoggerService.LogInfo("DashboardView - Starting standard test.");
        OnTestButtonClicked(TestType.TenSecond);
    }

    public IRelayCommand ShortTestCommand => _shortTestCommand ?? (_shortTestCommand = new RelayCommand(ShortTest, CanStartTest));

    private void ShortTest()
    {
        LoggerService.LogInfo("DashboardView - Starting short test.");
        OnTestButtonClicked(TestType.SixSecond);
    }

    #endregion

    #region Local Methods



    /// <summary>
    /// The tutorial needs a device with no sensor error on connect and a battery at or above the
    /// critical level or charging. It is also blocked while the device is purging.
    /// </summary>
    private bool CanStartTutorial() => _meldedexSdk.Meldedex is
    {
        NOSensorErrorOnConnect: false,
        Properties: { BatteryLevel: >= MeldedexProperties.CriticalBatteryLevel } or { IsCharging: true }
    } && _meldedexSdk.Meldedex.CheckDeviceBeforeTest() != MeldedexState.Purging;

    /// <summary>
    /// A purging device still enables the test buttons, so a click reaches OnTestButtonClicked and
    /// shows the purge window instead of starting a test.
    /// </summary>
    private bool CanStartTest() => _meldedexSdk.Meldedex is { } meldedex
        && (meldedex.CanPerformTests() || meldedex.CheckDeviceBeforeTest() == MeldedexState.Purging);

    private void OnTestButtonClicked(TestType testType)
    {
        if (_meldedexSdk.Meldedex == null) return;

        LoggerService.LogDebug($"DashboardView - Navigating to BreathManeuverFeedbackView with test type {testType}.");
        // Clearing the QC user name marks this as a dashboard test, so
        // BreathManeuverFeedbackViewModel.Exit returns to the dashboard.
        NavigationServiceContext.QCUserName = null;

        ScoreService.ResetForTest();

        if (_meldedexSdk.Meldedex.CheckDeviceBeforeTest() == MeldedexState.Purging)
        {
            new PurgeWindow { Owner = Application.Current.MainWindow }.ShowDialog();
            return;
        }

        _meldedexSdk.Meldedex.UpdateDeviceInfo();

        var credits = _meldedexSdk.Meldedex.Properties.CreditsRemaining;
        LoggerService.LogDebug($"CreditsRemaining: {credits}");

        // A test is allowed with positive credits, or with -1 (a time-based license) when license
        // days remain. For example, credits of -1 with 0 days leads to the insufficient-credits
        // error.
        if (credits > 0 || credits == -1 && _meldedexSdk.Meldedex.Properties.LicenseDaysUntilExpiration > 0)
        {
            _navigationService.GoToBreathTest(testType);
        }
        else
        {
            LoggerService.LogError($"Unable to perform test, not enough credits. Credits: {credits}");
            ErrorPopUp.ShowError(I18N.LocalString("InsufficientCredits"));
        }
    }

    /// <summary>
    /// Messages are chosen in priority order: Bluetooth off, no device, purging, not ready, then
    /// the first matching property problem. An empty string means there is nothing to report.
    /// </summary>
    private void UpdateBottomMessage()
    {
        if (_bluetoothService.LastState == false)
        {
            BottomMessage = I18N.LocalString("PleaseTurnBluetoothOn");
            return;
        }

        var currentMeldedex = _meldedexSdk.Meldedex;
        if (currentMeldedex == null)
        {
            BottomMessage = I18N.LocalString("NoDeviceFound");
            return;
        }
            

        switch  (currentMeldedex.State)
        {
            case MeldedexState.Purging:
                BottomMessage = I18N.FormattedString("PurgingXSeconds", NavigationServiceContext.PurgeTimer);
                break;
            case var _ when !currentMeldedex.ReadyForTest:
                BottomMessage = I18N.LocalString("DeviceNotReadyYet");
                break;
            default:
                // Property checks run top to bottom, so a device with no credits and an expired
                // sensor shows only the no-credits message. Low battery is reported only when the
                // device is not charging.
                switch (currentMeldedex.Properties)
                {
                    case { CreditsRemaining: 0 }:
                        BottomMessage = I18N.LocalString("NoCreditsLeft");
                        break;
                    case { SensorDaysUntilExpiration: 0 }:
                        BottomMessage = I18N.LocalString("SensorExpired");
                        break;
                    case { DeviceDaysUntilExpiration: 0 }:
                        BottomMessage = I18N.LocalString("DeviceEndOfLife");
                        break;
                    case { BatteryLevel: < MeldedexProperties.CriticalBatteryLevel, IsCharging: false }:
                        BottomMessage = I18N.LocalString("BatteryLevelCritical");
                        break;
                    default:
                        BottomMessage = "";
                        break;
                }
                break;
        }
        
    }

    #endregion
}
