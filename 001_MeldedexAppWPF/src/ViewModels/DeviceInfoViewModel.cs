/*
 * Builds the device information page's state from the current device's properties, and rebuilds
 * all of it when the SDK reports a change. The constructor subscribes to four SDK events. Selected
 * and Updated go to a static handler that shows a one-time warning popup about expiring sensor,
 * device or credits. CurrentMeldedexUpdated and Disconnected run a full UpdateDeviceInfo on the UI
 * thread. UpdateDeviceInfo replaces every text and sub-view-model property from one properties
 * snapshot, then raises a single change notification for all bindings.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using CommunityToolkit.Mvvm.Input;
using Meldedex.App.WPF.Services.Navigation;
using Meldedex.App.WPF.Services.SoftwareVersion;
using Meldedex.App.WPF.Utils;
using Meldedex.Common;
using Meldedex.Common.Resources.Languages;
using Meldedex.Logging;
using Meldedex.Sdk;
using Meldedex.Sdk.Interfaces;

namespace Meldedex.App.WPF.ViewModels;

public partial class DeviceInfoViewModel : ViewModelBase
{
    #region Constructors

    private readonly IMeldedexSdk _meldedexSdk;

    public DeviceInfoViewModel(IMeldedexSdk meldedexSdk)
    {
        _meldedexSdk = meldedexSdk;
        // Selected and Updated only trigger the warning popup handler; they do not refresh the
        // displayed values.
        _meldedexSdk.Selected += OnMeldedexSdkUpdated;
        _meldedexSdk.Updated += OnMeldedexSdkUpdated;
        _meldedexSdk.CurrentMeldedexUpdated += OnMeldedexDeviceUpdated;
        // Disconnected carries no device to inspect, so it only rebuilds the page from whatever
        // Meldedex the SDK holds at that moment.
        _meldedexSdk.Disconnected += (_, _) => Application.Current.Dispatcher.Invoke(UpdateDeviceInfo);
        // This initial build, together with the MemberNotNull attributes on UpdateDeviceInfo,
        // leaves the sub-view-model properties set when the constructor returns.
        UpdateDeviceInfo();
    }

    #endregion Constructors

    #region Public Properties

    public string SoftwareVersion { get; private set; }

    public string FirmwareVersion { get; private set; }

    public string SerialNumber { get; private set; }

    public DeviceViewModel DeviceViewModel { get; private set; }

    public SensorViewModel SensorViewModel { get; private set; }

    public QualityControlViewModel QualityControlViewModel { get; private set; }

    public BluetoothViewModel BluetoothViewModel { get; private set; }

    public PressureViewModel PressureViewModel { get; private set; }

    public TemperatureViewModel TemperatureViewModel { get; private set; }

    public HumidityViewModel HumidityViewModel { get; private set; }

    public BatteryViewModel BatteryViewModel { get; private set; }

    public CreditsViewModel CreditsViewModel { get; private set; }

    #endregion Public Properties

    #region Public Methods

    /// <summary>
    /// These attributes tell nullable analysis that the nine view model properties are set once
    /// this method returns, so the constructor satisfies them through this call.
    /// </summary>
    [MemberNotNull(nameof(DeviceViewModel))]
    [MemberNotNull(nameof(SensorViewModel))]
    [MemberNotNull(nameof(QualityControlViewModel))]
    [MemberNotNull(nameof(BluetoothViewModel))]
    [MemberNotNull(nameof(PressureViewModel))]
    [MemberNotNull(nameof(TemperatureViewModel))]
    [MemberNotNull(nameof(HumidityViewModel))]
    [MemberNotNull(nameof(BatteryViewModel))]
    [MemberNotNull(nameof(CreditsViewModel))]
    public void UpdateDeviceInfo()
    {
        // Meldedex is null before a device is selected; every mapper below then receives null
        // properties and must build its "unknown" state from that.
        MeldedexProperties meldedexProperties = _meldedexSdk.Meldedex?.Properties;
        // With no device, this counts as no sensor error. The sensor mapper receives the negation,
        // so there true means the sensor was usable on connect.
        bool onConnectSensorErrorOccurred = _meldedexSdk.Meldedex?.NOSensorErrorOnConnect ?? false;

        SoftwareVersion = SoftwareVersionService.Instance.GetSoftwareVersion();
        FirmwareVersion = MeldedexPropertiesToDeviceInfoUtil.GetFirmwareVersion(meldedexProperties);
        SerialNumber = MeldedexPropertiesToDeviceInfoUtil.GetSerialNumber(meldedexProperties);
        DeviceViewModel = MeldedexPropertiesToDeviceInfoUtil.GetDeviceViewModel(meldedexProperties);
        SensorViewModel = MeldedexPropertiesToDeviceInfoUtil.GetSensorViewModel(meldedexProperties, !onConnectSensorErrorOccurred);
        QualityControlViewModel = MeldedexPropertiesToDeviceInfoUtil.GetQualityControlViewModel(meldedexProperties);
        BluetoothViewModel = MeldedexPropertiesToDeviceInfoUtil.GetBluetoothViewModel(meldedexProperties);
        PressureViewModel = MeldedexPropertiesToDeviceInfoUtil.GetPressureViewModel(meldedexProperties);
        TemperatureViewModel = MeldedexPropertiesToDeviceInfoUtil.GetTemperatureViewModel(meldedexProperties);
        HumidityViewModel = MeldedexPropertiesToDeviceInfoUtil.GetHumidityViewModel(meldedexProperties);
        BatteryViewModel = MeldedexPropertiesToDeviceInfoUtil.GetBatteryViewModel(meldedexProperties);
        CreditsViewModel = MeldedexPropertiesToDeviceInfoUtil.GetCreditsViewModel(meldedexProperties);

        // The properties have private auto-setters that raise nothing. One notification with a
        // null name tells WPF that every property changed, which refreshes all bindings at once.
        // The cast selects the property-name overload for the null.
        OnPropertyChanged((string?)null);
    }

    #endregion Public Methods

    #region Private Methods

    /// <summary>
    /// Dispatcher.Invoke runs the rebuild synchronously on the UI thread, because the SDK event may
    /// arrive on another thread and bound properties change here.
    /// </summary>
    private void OnMeldedexDeviceUpdated(object sender, MeldedexEventArgs e)
    {
        Application.Current.Dispatcher.Invoke(
            () =>
            {
                LoggerService.LogInfo("Auto-updating environmental values in device info");
                UpdateDeviceInfo();
            });
    }

    /// <summary>
    /// It reads only the event's device and acts at most once per device, tracked by
    /// OnConnectNotificationTreated. It waits until credits and both expiry counts are known; while
    /// any is null the flag stays false, so a later event can still show the warning. Example:
    /// sensor 45 days, credits 30 and device 100 days give two lines, SensorUnderXDays with 45 and
    /// CreditsAtX with 30. No device line is added, as 100 exceeds 60.
    /// </summary>
    private static void OnMeldedexSdkUpdated(object sender, MeldedexEventArgs e)
    {
        if (e.Meldedex is not null && !e.Meldedex.OnConnectNotificationTreated)
        {
            if (e.Meldedex.Properties.CreditsRemaining is not null && e.Meldedex.Properties.DeviceDaysUntilExpiration is not null && e.Meldedex.Properties.SensorDaysUntilExpiration is not null)
            {
                var message = "";

                // A sensor error on connect replaces the sensor expiry lines, because both sensor
                // checks below require that there was no error.
                if (e.Meldedex.NOSensorErrorOnConnect)
                {
                    message += I18N.LocalString("NOSensorMissingOrInvalid") + "\n";
                }

                if (!e.Meldedex.NOSensorErrorOnConnect && e.Meldedex.Properties.SensorDaysUntilExpiration <= 0)
                {
                    message += I18N.LocalString("SensorUnder0Days") + "\n";
                }
                else if (!e.Meldedex.NOSensorErrorOnConnect && e.Meldedex.Properties.SensorDaysUntilExpiration <= 60)
                {
                    message += I18N.FormattedString("SensorUnderXDays", e.Meldedex.Properties.SensorDaysUntilExpiration) + "\n";
                }

                // Low credits and device expiry warnings build up in the same message, so one
                // popup can list several lines. A time licence has no credits to run low.
                if (e.Meldedex.Properties.CreditsRemaining <= 50
                    && e.Meldedex.Properties.CreditsRemaining != MeldedexProperties.SubscriptionLicenseCreditsFlag)
                {
                    message += I18N.FormattedString("CreditsAtX", e.Meldedex.Properties.CreditsRemaining) + "\n";
                }

                if (e.Meldedex.Properties.DeviceDaysUntilExpiration <= 0)
                {
                    message += I18N.LocalString("DeviceUnder0Days") + "\n";
                }
                else if (e.Meldedex.Properties.DeviceDaysUntilExpiration <= 60)
                {
                    message += I18N.FormattedString("DeviceUnderXDays", e.Meldedex.Properties.DeviceDaysUntilExpiration) + "\n";
                }

                // Marked as treated before the popup, which waits for the user, so updates that
                // arrive meanwhile show no second popup. An empty message shows none at all.
                e.Meldedex.OnConnectNotificationTreated = true;
                if (message != "") Controls.ErrorPopUp.ShowError(message);
            }
        }
    }

    /// <summary>
    /// The generated ExitCommand returns to the dashboard.
    /// </summary>
    [RelayCommand]
    private static void Exit()
    {
        NavigateToDashboardPage();
    }

    /// <summary>
    /// Generates NavigateToDeviceInfoCommand, which opens this page by its registered name.
    /// </summary>
    [RelayCommand]
    private static void NavigateToDeviceInfo()
    {
        LoggerService.LogInfo("StatusBarButton clicked.");
        NavigationService.Instance.GoTo("DeviceInfoPage");
    }

    #endregion Private Methods
}
