/*
 * Wraps one IDevice. Requests go out as byte frames through Device.Send, and the device answers
 * later with notifications that OnNotificationReceived decodes into Properties, State and events.
 * Callers therefore never get data back from a request, only a bool for the write, and see results
 * through MeldedexUpdated or the test events. ReadyForTest stays false until a device-info
 * notification has been applied, which UpdateDeviceInfo or Initialize asks for. Between
 * StartTestAsync and the device's begin-breath notification, _testType carries the chosen test so
 * the state and TestStarted can report it.
 */
using Meldedex.Common;
using Meldedex.Common.Domain;
using Meldedex.Common.Enums;
using Meldedex.Device;
using Meldedex.Device.Enums;
using Meldedex.Common.Constants;
using Meldedex.Device.DeviceCharacteristics;
using Meldedex.Logging;
using System.Text;
using static Meldedex.Sdk.Enums.DeviceControls;

namespace Meldedex.Sdk
{
    /// <summary>
    /// Set only by HandleBreathManeuver; Idle is the default value, so a new instance starts Idle.
    /// </summary>
    public enum MeldedexState
    {
        Idle,
        Testing,
        Training,
        Purging,
        Analyzing
    }

    /// <summary>
    /// None is the default of _testType, and StartTestAsync rejects it.
    /// </summary>
    public enum TestType
    {
        None,
        SixSecond,
        TenSecond,
        Training,
        QualityControl
    }

    public interface IMeldedex
    {
        MeldedexProperties Properties { get; }
        MeldedexState State { get; }
        IDevice Device { get; }
        bool ReadyForTest { get; }

        bool OnConnectNotificationTreated { get; set; }

        /// <summary>
        /// Some devices can fail to measure nitric oxide levels during startup.
        /// This flag returns true if a problem was reported from the device. 
        /// </summary>
        bool NOSensorErrorOnConnect { get; }

        Task<bool> StartTestAsync(TestType testType);
        Task<bool> StopTest();
        Task<bool> UpdateDeviceInfo();
        Task<bool> UpdateEnvironmentalInfo();
        MeldedexState CheckDeviceBeforeTest();

        Task<bool> ToggleQC(bool enable);

        Task<bool> SubmitLicense(string license);
        Task<bool> UpdateCredit();
        bool CanPerformTests();
        Task<bool> StartDownloadLogs();
        void StopDownloadingLogs();
        Task<bool> ExtendQCValidityPeriod();
        Task<bool> ResetQCValidityPeriod();

        event EventHandler<MeldedexEventTestStartedArgs> TestStarted;
        event EventHandler<MeldedexEventTestFlowRateArgs> TestFlowRate;
        event EventHandler<MeldedexEventTestCompletedArgs> TestCompleted;
        event EventHandler<MeldedexEventErrorArgs> MeldedexError;
        event EventHandler<MeldedexEventErrorArgs> LicenseError;
        event EventHandler<MeldedexEventArgs> MeldedexUpdated;
        event EventHandler<MeldedexEventLogReceivedArgs> LogReceived;
    }

    /// <summary>
    /// One connected device: every notification is decoded into Properties, and MeldedexUpdated is
    /// raised after each change. Commands go out on the feature-write characteristic as
    /// [command: ushort][sub-command][payload].
    /// </summary>
    public class Meldedex : IMeldedex
    {
        /// <summary>
        /// Written by StartTestAsync and read on begin-breath; nothing clears it, so it keeps the
        /// last started type.
        /// </summary>
        private TestType _testType;
        /// <summary>
        /// Set by the first applied device-info notification and never reset, so afterwards
        /// ReadyForTest depends only on State.
        /// </summary>
        private bool _deviceInfoRead;

        /// <summary>
        /// Subscribing here means notifications that arrive before Initialize are already decoded
        /// into Properties.
        /// </summary>
        public Meldedex(IDevice device)
        {
            Device = device;
            Device.NotificationReceived += OnNotificationReceived;
        }

        public MeldedexProperties Properties { get; } = new();
        public MeldedexState State { get; private set; }
        public IDevice Device { get; }
        /// <summary>
        /// False until ApplyDeviceInformation has run at least once, even when State is Idle.
        /// </summary>
        public bool ReadyForTest => State == MeldedexState.Idle && _deviceInfoRead;
        public bool OnConnectNotificationTreated { get; set; }
        /// <summary>
        /// Set by HandleErrorStatus for the three NoSensor codes and never cleared, so once set
        /// CanPerformTests stays false for this instance.
        /// </summary>
        public bool NOSensorErrorOnConnect { get; private set; }

        public event EventHandler<MeldedexEventTestStartedArgs> TestStarted;
        public event EventHandler<MeldedexEventTestFlowRateArgs> TestFlowRate;
        public event EventHandler<MeldedexEventTestCompletedArgs> TestCompleted;
        public event EventHandler<MeldedexEventErrorArgs> MeldedexError;
        public event EventHandler<MeldedexEventErrorArgs> LicenseError;
        public event EventHandler<MeldedexEventArgs> MeldedexUpdated;
        public event EventHandler<MeldedexEventLogReceivedArgs> LogReceived;

        /// <summary>
        /// Asks the device for its information, its environment and its credits.
        /// </summary>
        public async Task Initialize()
        {
            // The three steps run in order, but the first two only await the write and their
            // values land later through notifications, while UpdateCredit applies its data before
            // returning. Results are ignored, so a failed step does not stop the next.
            await UpdateDeviceInfo();
            await UpdateEnvironmentalInfo();
            await UpdateCredit();
        }

        /// <summary>
        /// A single breath-maneuver value byte is sent; TestType.None or an undefined value throws
        /// before _testType changes. The task completes with the write, not when the test begins.
        /// </summary>
        public Task<bool> StartTestAsync(TestType testType)
        {
            var value = testType switch
            {
                TestType.SixSecond => RequestDataBreathManeuverValues.StartSixSecondTest,
                TestType.TenSecond => RequestDataBreathManeuverValues.StartTenSecondTest,
                TestType.QualityControl => RequestDataBreathManeuverValues.StartQualityControlTest,
                TestType.Training => RequestDataBreathManeuverValues.StartTraining,
                _ => throw new ArgumentOutOfRangeException(nameof(testType), testType, null)
            };
            // Stored before sending, so _testType holds the new type even if the send fails.
            _testType = testType;
            LoggerService.LogInfo($"Starting test {testType}.");
            return SendRequest(RequestDataSubCommands.BreathManeuver, (byte)value);
        }

        /// <summary>
        /// Uses the same sub-command with value 0; State is not changed here and follows the
        /// device's next notifications.
        /// </summary>
        public Task<bool> StopTest()
        {
            LoggerService.LogInfo("Stopping test.");
            return SendRequest(RequestDataSubCommands.BreathManeuver, (byte)RequestDataBreathManeuverValues.StopTest);
        }

        /// <summary>
        /// Only a request; the answer is applied when its notification reaches
        /// ApplyDeviceInformation.
        /// </summary>
        public Task<bool> UpdateDeviceInfo() => SendRequest(RequestDataSubCommands.DeviceInfo);

        public Task<bool> UpdateEnvironmentalInfo() => SendRequest(RequestDataSubCommands.EnviromentalInfo);

        /// <summary>
        /// Returns the cached State without contacting the device.
        /// </summary>
        public MeldedexState CheckDeviceBeforeTest() => State;

        /// <summary>
        /// One payload byte under DeviceService: 1 enables, 0 disables.
        /// </summary>
        public Task<bool> ToggleQC(bool enable) => SendRequest(RequestDataSubCommands.DeviceService, (byte)(enable ? 1 : 0));

        /// <summary>
        /// This frame is [command as ushort][License as one byte][license as ASCII]; Encoding.ASCII
        /// replaces non-ASCII characters with '?', and a null license throws here, outside Send's
        /// catch. A rejection shows up later as LicenseError.
        /// </summary>
        public Task<bool> SubmitLicense(string license)
        {
            var data = BitConverter.GetBytes((ushort)Commands.ProvisioningData)
                .Append((byte)ProvisioningDataSubCommands.License)
                .Concat(Encoding.ASCII.GetBytes(license))
                .ToArray();
            return Send(data);
        }

        /// <summary>
        /// Reads the credits characteristic directly instead of waiting for a notification, so
        /// Properties are current when this returns true.
        /// </summary>
        public async Task<bool> UpdateCredit()
        {
            try
            {
                var data = await Device.ReadCharacteristicAsync(MeldedexUuids.DeviceCreditsCharacteristic);
                var creditsInfo = CreditsInfo.Decode(data);
                // A null decoded field keeps the previous value instead of clearing it.
                Properties.CreditsRemaining = creditsInfo.Credits ?? Properties.CreditsRemaining;
                Properties.LicenseDaysUntilExpiration = creditsInfo.LicenseDaysUntilExpiration ?? Properties.LicenseDaysUntilExpiration;
                RaiseUpdated();
                return true;
            }
            catch (Exception ex)
            {
                // Any exception, including a decode failure or one from a MeldedexUpdated handler,
                // is logged and reported as false.
                LoggerService.LogError(ex);
                return false;
            }
        }

        /// <summary>
        /// Checks only cached Properties; nothing is sent.
        /// </summary>
        public bool CanPerformTests()
        {
            var credits = Properties.CreditsRemaining;
            // && binds tighter than ||: a positive count is enough; otherwise credits must equal
            // SubscriptionLicenseCreditsFlag with license days above 0. Credits 0 give false, and
            // the flag with 0 days gives false.
            var hasCredits = credits > 0
                || credits == MeldedexProperties.SubscriptionLicenseCreditsFlag && Properties.LicenseDaysUntilExpiration > 0;
            // A battery at or below CriticalBatteryLevel passes only while charging.
            var batteryOk = Properties.BatteryLevel > MeldedexProperties.CriticalBatteryLevel || Properties.IsCharging;
            return ReadyForTest
                && !NOSensorErrorOnConnect
                && hasCredits
                && Properties.SensorDaysUntilExpiration > 0
                && Properties.DeviceDaysUntilExpiration > 0
                && batteryOk;
        }

        /// <summary>
        /// Payload byte 1 starts and 0 stops log download under the Logs sub-command.
        /// </summary>
        public Task<bool> StartDownloadLogs() => SendRequest(RequestDataSubCommands.Logs, 1);

        /// <summary>
        /// The task is discarded, so a failed send is only logged by Send.
        /// </summary>
        public void StopDownloadingLogs() => _ = SendRequest(RequestDataSubCommands.Logs, 0);

        public Task<bool> ExtendQCValidityPeriod()
            => SendRequest(RequestDataSubCommands.QualityControl, BitConverter.GetBytes(Consts.DeviceQCExpiryPeriodInHours));

        /// <summary>
        /// The int -1 goes out as four 0xFF bytes after the four header bytes.
        /// </summary>
        public Task<bool> ResetQCValidityPeriod()
            => SendRequest(RequestDataSubCommands.QualityControl, BitConverter.GetBytes(QCFailedValidityFlag));

        /// <summary>
        /// Frame layout: [RequestData as ushort][sub-command as ushort][payload]. BitConverter uses
        /// machine byte order, little-endian on common platforms, so StartTestAsync(SixSecond)
        /// sends 00 00 03 00 01, and UpdateDeviceInfo, with an empty payload, sends only 00 00 01
        /// 00.
        /// </summary>
        private Task<bool> SendRequest(RequestDataSubCommands subCommand, params byte[] payload)
        {
            var data = BitConverter.GetBytes((ushort)Commands.RequestData)
                .Concat(BitConverter.GetBytes((ushort)subCommand))
                .Concat(payload)
                .ToArray();
            return Send(data);
        }

        /// <summary>
        /// Turns any exception from Device.Send into a logged false, so every command's caller sees
        /// only a bool.
        /// </summary>
        private async Task<bool> Send(byte[] data)
        {
            try
            {
                return await Device.Send(data);
            }
            catch (Exception ex)
            {
                LoggerService.LogError(ex);
                return false;
            }
        }

        /// <summary>
        /// Dispatches on the characteristic id. The first five branches update Properties or raise
        /// test events and then reach RaiseUpdated; debug messages and unknown ids return without
        /// it.
        /// </summary>
        private void OnNotificationReceived(object sender, DeviceNotificationEventArgs e)
        {
            try
            {
                if (e.NotificationId == MeldedexUuids.DeviceInfoCharacteristic)
                {
                    ApplyDeviceInformation(DeviceInformation.Decode(e.Data));
                }
                else if (e.NotificationId == MeldedexUuids.EnvironmentalInfoCharacteristic)
                {
                    var envInfo = EnvironmentalInfo.Decode(e.Data);
                    Properties.Temperature = envInfo.Temperature;
                    Properties.Pressure = envInfo.Pressure;
                    Properties.Humidity = envInfo.Humidity;
                    Properties.BatteryLevel = envInfo.BatteryLevel;
                }
                else if (e.NotificationId == MeldedexUuids.DeviceStatusCharacteristic)
                {
                    // Any other status code sets IsCharging to false.
                    Properties.IsCharging = DeviceStatusInfo.Decode(e.Data).StatusCode == DeviceStatusInfo.STATUS_BATTERY_CHARGING;
                }
                else if (e.NotificationId == MeldedexUuids.BreathManeuverCharacteristic)
                {
                    HandleBreathManeuver(BreathManeuverInfo.Decode(e.Data));
                }
                else if (e.NotificationId == MeldedexUuids.ErrorStatusCharacteristic)
                {
                    HandleErrorStatus(ErrorInfo.Decode(e.Data).ErrorCode);
                }
                else if (e.NotificationId == MeldedexUuids.DebugMessageCharacteristic)
                {
                    // The payload is decoded as UTF-8 text; returning skips MeldedexUpdated since
                    // no property changed.
                    LogReceived?.Invoke(this, new MeldedexEventLogReceivedArgs(Encoding.UTF8.GetString(e.Data)));
                    return;
                }
                else
                {
                    return;
                }

                RaiseUpdated();
            }
            catch (ArgumentException ex)
            {
                // Only ArgumentException is caught here; any other exception, including one thrown
                // by an event handler, propagates to whatever raised NotificationReceived.
                LoggerService.LogError($"Could not decode {MeldedexUuids.GetName(e.NotificationId)}: {ex.Message}");
            }
        }

        /// <summary>
        /// Merges rather than replaces: each null field keeps the previous property value, so a
        /// partial notification updates only what it carries.
        /// </summary>
        private void ApplyDeviceInformation(DeviceInformation info)
        {
            Properties.SerialNumber = info.SerialNumber ?? Properties.SerialNumber;
            Properties.FirmwareVersionMajor = info.FirmwareVersionMajor ?? Properties.FirmwareVersionMajor;
            Properties.FirmwareVersionMinor = info.FirmwareVersionMinor ?? Properties.FirmwareVersionMinor;
            Properties.DeviceDaysUntilExpiration = info.DeviceDaysUntilExpiration ?? Properties.DeviceDaysUntilExpiration;
            Properties.SensorDaysUntilExpiration = info.SensorDaysUntilExpiration ?? Properties.SensorDaysUntilExpiration;
            // The raw value is cast to the QCStatus enum only when present.
            Properties.QCStatus = info.QCStatus is { } qcStatus ? (QCStatus)qcStatus : Properties.QCStatus;
            Properties.IsQCEnabled = info.IsQCEnabled ?? Properties.IsQCEnabled;
            Properties.PcbaVersion = info.PcbaVersion ?? Properties.PcbaVersion;
            Properties.QCHoursUntilExpiration = info.QCHoursUntilExpiration ?? Properties.QCHoursUntilExpiration;
            Properties.TotalTestCount = info.TotalTestCount ?? Properties.TotalTestCount;
            // Set even when every field was null, which is enough for ReadyForTest once State is
            // Idle.
            _deviceInfoRead = true;
        }

        private void HandleBreathManeuver(BreathManeuverInfo info)
        {
            // Status is cast to a nullable ErrorCode, so a null status matches no case and only
            // the flow step below can run; unlisted statuses leave State unchanged.
            switch ((ErrorCode?)info.Status)
            {
                case ErrorCode.Code01BeginningFlush:
                    State = MeldedexState.Purging;
                    break;
                case ErrorCode.Code02Ready:
                    State = MeldedexState.Idle;
                    break;
                case ErrorCode.Code03BeginBreath:
                    // The type from the last StartTestAsync decides between Training and Testing
                    // and is reported to listeners.
                    State = _testType == TestType.Training ? MeldedexState.Training : MeldedexState.Testing;
                    TestStarted?.Invoke(this, new MeldedexEventTestStartedArgs(_testType));
                    break;
                case ErrorCode.Code05Calculating:
                    State = MeldedexState.Analyzing;
                    break;
                // A success notification without a score raises nothing.
                case ErrorCode.Code07CalculateSuccess when info.Score.HasValue:
                    TestCompleted?.Invoke(this, new MeldedexEventTestCompletedArgs(info.Score.Value));
                    break;
                case ErrorCode.Code06CalculateFailed:
                // The range pattern depends on the enum's numeric order and includes both ends.
                case >= ErrorCode.Code31BreathFlowMax and <= ErrorCode.Code37BreathFlowUnexpected:
                    // Status is non-null here because a null status matches no case.
                    MeldedexError?.Invoke(this, new MeldedexEventErrorArgs(info.Status.Value));
                    break;
            }

            // Flow is reported on every notification that carries it, whatever the status; a
            // missing time remaining is sent as 0.
            if (info.Flow.HasValue)
            {
                TestFlowRate?.Invoke(this, new MeldedexEventTestFlowRateArgs(info.Flow.Value, info.TimeRemaining ?? 0));
            }
        }

        private void HandleErrorStatus(byte code)
        {
            // Four good codes are ignored, license codes raise LicenseError, NoSensor codes set a
            // flag without an event, and every other byte, including undefined values, raises
            // MeldedexError. The caller still raises MeldedexUpdated afterwards.
            switch ((ErrorCode)code)
            {
                case ErrorCode.Code00Ok:
                case ErrorCode.Code20SensorsGood:
                case ErrorCode.Code30BreathFlow:
                case ErrorCode.Code43BatteryChargeGreaterThan20:
                    break;
                case ErrorCode.CodeA1InvalidLicenseKey:
                case ErrorCode.CodeA2LicenseKeyInUse:
                case ErrorCode.CodeA3LicenseKeyExpired:
                    LicenseError?.Invoke(this, new MeldedexEventErrorArgs(code));
                    break;
                case ErrorCode.Code70NoSensorMissing:
                case ErrorCode.Code71NoSensorCommFailed:
                case ErrorCode.Code74NoSensorError:
                    NOSensorErrorOnConnect = true;
                    break;
                default:
                    MeldedexError?.Invoke(this, new MeldedexEventErrorArgs(code));
                    break;
            }
        }

        /// <summary>
        /// Listeners receive this instance in the args and can read its Properties.
        /// </summary>
        private void RaiseUpdated() => MeldedexUpdated?.Invoke(this, new MeldedexEventArgs(this));
    }
}
