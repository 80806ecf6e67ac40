/*
 * Shows a short countdown while the app looks for a device, then moves to the dashboard. The
 * constructor subscribes to the SDK's Selected and Updated events and starts a one-second
 * DispatcherTimer counting down from five. It also begins enumeration if no device is current.
 * Whichever ends first, a device event or the countdown reaching zero, calls Stop and navigates;
 * Stop detaches the timer handler and both SDK handlers.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using Meldedex.App.WPF.Services;
using CommunityToolkit.Mvvm.Input;
using Meldedex.Common.Resources.Languages;
using Meldedex.Logging;
using Meldedex.Sdk;

namespace Meldedex.App.WPF.ViewModels;

public class DevicePowerOnViewModel : ViewModelBase
{
    #region Constants

    private const int DefaultScanDurationInSeconds = 5;
    private const int UpdateTimerIntervalInSeconds = 1;

    #endregion Constants

    #region Private Fields

    private string _scanningText;
    /// <summary>
    /// Counts down once per tick: the text shows 5, then 4 down to 0. The fifth tick, about five
    /// seconds in, ends the wait.
    /// </summary>
    private int _remainingSecondsToScan = DefaultScanDurationInSeconds;
    private readonly DispatcherTimer _timer = new() { Interval = TimeSpan.FromSeconds(UpdateTimerIntervalInSeconds) };

    #endregion Private Fields

    #region Constructors

    public DevicePowerOnViewModel()
    {
        MeldedexService.sdk.Selected += OnMeldedexSelected;
        MeldedexService.sdk.Updated += OnMeldedexSelected;
        // The timer starts before scanning, so it is already enabled if a selection event arrives
        // during enumeration; OnMeldedexSelected ignores events while the timer is off.
        Start();
        StartDeviceScanning();
    }

    #endregion Constructors

    #region Public Properties

    public string ScanningText
    {
        get => _scanningText;
        set => SetProperty(ref _scanningText, value);
    }

    #endregion Public Properties

    #region Public Methods

    /// <summary>
    /// Whichever comes first, device selection or the timer reaching zero, calls Stop, which
    /// removes both the timer handler and the SDK handlers so navigation happens only once. A
    /// selection already queued when the timer stopped does nothing.
    /// </summary>
    private void OnMeldedexSelected(object sender, MeldedexEventArgs e)
    {
        Application.Current.Dispatcher.Invoke(
            () =>
            {
                if (!_timer.IsEnabled) return;
                Stop();
                NavigateToDashboardPage();
            });
    }

    /// <summary>
    /// A format string with one placeholder for the remaining seconds. It is looked up once, when
    /// the type is first used, and shared by all instances.
    /// </summary>
    private static readonly string Scanning = I18N.LocalString("Scanning");

    private static void StartDeviceScanning()
    {
        if (MeldedexService.sdk.Meldedex is null)
        {
            MeldedexService.sdk.EnumerateFenoms(true);
        }
    }

    private void Start()
    {
        _timer.Tick += OnTimerTick;
        // The text is set before the first tick, so the full count shows at once rather than a
        // second later.
        ScanningText = string.Format(Scanning, _remainingSecondsToScan);
        _timer.Start();
        LoggerService.LogInfo($"DevicePowerOn timer started for {_remainingSecondsToScan} seconds.");
    }

    public void Stop()
    {
        _timer.Stop();
        _timer.Tick -= OnTimerTick;
        MeldedexService.sdk.Selected -= OnMeldedexSelected;
        MeldedexService.sdk.Updated -= OnMeldedexSelected;
        LoggerService.LogInfo("DevicePowerOn timer stopped.");
    }

    private void OnTimerTick(object sender, EventArgs e)
    {
        _remainingSecondsToScan--;
        ScanningText = string.Format(Scanning, _remainingSecondsToScan);
        LoggerService.LogDebug($"DevicePowerOn timer tick: {_remainingSecondsToScan} seconds remaining.");
        if (_remainingSecondsToScan == 0)
        {
            LoggerService.LogInfo("DevicePowerOn timer finished.");
            Stop();
            NavigateToDashboardPage();
        }
    }

    #endregion Public Methods
}
