// Stand-in: the measuring device. It decodes the commands the SDK sends and answers with
// notifications built from its own state; a test's own calls give it a breath, credits or an error.
// It starts with 0 credits and refuses every licence key (0xA1).
using System.Text;
using Meldedex.Device;
using Meldedex.Device.Enums;

namespace Meldedex.Stubs.DeviceStandIn;

public class StandInDevice : IDevice
{
    private const ushort RequestData = 0;
    private const ushort ProvisioningData = 3;
    private const ushort DeviceService = 0, DeviceInfoRequest = 1, EnvironmentRequest = 2, BreathManeuver = 3, QualityControl = 4, Logs = 6;
    private const byte License = 5;

    private readonly object _queueLock = new();
    private Task _delivered = Task.CompletedTask;
    private bool _sendingLogs;
    private byte _runningTest;

    public DeviceInfo Info { get; } = new() { Id = "BLE/A1B2C3D4E5/Stand-in", Name = "Stand-in", Type = DeviceType.BLE, BLEaddress = 0xA1B2C3D4E5 };

    public string SerialNumber { get; set; } = "SN-STANDIN-01";
    public byte FirmwareMajor { get; set; } = 2;
    public byte FirmwareMinor { get; set; } = 7;
    public short DeviceDays { get; set; } = 300;
    public short SensorDays { get; set; } = 120;
    public byte QCStatus { get; set; } = 1;
    public bool QCEnabled { get; set; }
    public short QCHours { get; set; } = 24;
    public short TotalTests { get; set; } = 42;
    public float Temperature { get; set; } = 22.5f;
    public float Pressure { get; set; } = 101325f;
    public float Humidity { get; set; } = 45f;
    public float Battery { get; set; } = 80f;
    public bool Charging { get; set; }
    public int Credits { get; private set; }
    public short LicenseDays { get; set; }
    public List<string> LogLines { get; } = new() { "boot ok", "sensor warm", "self test passed" };

    /// <summary>
    /// Every command received, as sent.
    /// </summary>
    public List<byte[]> Commands { get; } = new();

    public bool IsConnected { get; private set; }
    public object NativeDevice => this;

    public event EventHandler<DeviceNotificationEventArgs>? NotificationReceived;

    /// <summary>
    /// Completes once every notification queued so far has been raised.
    /// </summary>
    public Task Delivered
    {
        get { lock (_queueLock) return _delivered; }
    }

    public void SetCredits(int credits, short licenseDays = 0)
    {
        Credits = credits;
        LicenseDays = licenseDays;
    }

    public Task Connect(bool enableNotifications = true)
    {
        IsConnected = true;
        return Task.CompletedTask;
    }

    public void Dispose()
    {
        IsConnected = false;
    }

    public Task<byte[]> ReadCharacteristicAsync(Guid characteristicUuid)
    {
        if (characteristicUuid != MeldedexUuids.DeviceCreditsCharacteristic)
        {
            throw new InvalidOperationException($"Characteristic {characteristicUuid} cannot be read.");
        }
        return Task.FromResult(Payload(Item(0x40, BitConverter.GetBytes(Credits)), Item(0x41, BitConverter.GetBytes(LicenseDays))));
    }

    public Task<bool> Send(byte[] data)
    {
        Commands.Add(data);
        var command = BitConverter.ToUInt16(data, 0);
        if (command == ProvisioningData && data[2] == License)
        {
            ReportError(0xA1);
            return Task.FromResult(true);
        }
        if (command != RequestData) return Task.FromResult(false);

        var sub = BitConverter.ToUInt16(data, 2);
        var payload = data.Skip(4).ToArray();
        switch (sub)
        {
            case DeviceInfoRequest:
                SendDeviceInfo();
                break;
            case EnvironmentRequest:
                Notify(MeldedexUuids.EnvironmentalInfoCharacteristic, Payload(
                    Item(0x20, BitConverter.GetBytes(Temperature)), Item(0x21, BitConverter.GetBytes(Pressure)),
                    Item(0x22, BitConverter.GetBytes(Humidity)), Item(0x23, BitConverter.GetBytes(Battery))));
                Notify(MeldedexUuids.DeviceStatusCharacteristic, Payload(Item(0x10, (byte)(Charging ? 'K' : 'J'))));
                break;
            case DeviceService:
                QCEnabled = payload[0] == 1;
                SendDeviceInfo();
                break;
            case QualityControl:
                var hours = BitConverter.ToInt32(payload, 0);
                QCStatus = hours < 0 ? (byte)3 : (byte)1;
                QCHours = (short)Math.Max(hours, 0);
                SendDeviceInfo();
                break;
            case BreathManeuver:
                StartOrStopTest(payload[0]);
                break;
            case Logs:
                _sendingLogs = payload[0] == 1;
                if (!_sendingLogs) break;
                // Each line goes out only while the download has not been stopped.
                foreach (var line in LogLines)
                {
                    Notify(MeldedexUuids.DebugMessageCharacteristic, Encoding.UTF8.GetBytes(line), () => _sendingLogs);
                }
                break;
            default:
                return Task.FromResult(false);
        }
        return Task.FromResult(true);
    }

    /// <summary>
    /// The person breathes into the running test: each flow goes out with the seconds left, then
    /// the device calculates, reports the score, purges and is ready again.
    /// </summary>
    public void Breathe(float[] flows, short score)
    {
        if (_runningTest == 0) throw new InvalidOperationException("No test is running.");
        for (var i = 0; i < flows.Length; i++)
        {
            Notify(MeldedexUuids.BreathManeuverCharacteristic, Payload(
                Item(0x31, BitConverter.GetBytes(flows[i])), Item(0x32, (byte)(flows.Length - 1 - i))));
        }
        var isTraining = _runningTest == 4;
        _runningTest = 0;
        if (isTraining)
        {
            ReportBreathStatus(0x02);
            return;
        }
        ReportBreathStatus(0x05);
        Notify(MeldedexUuids.BreathManeuverCharacteristic, Payload(Item(0x30, 0x07), Item(0x33, BitConverter.GetBytes(score))));
        TotalTests++;
        // A completed test spends a credit; a time licence (-1) has none to spend.
        if (Credits > 0) Credits--;
        ReportBreathStatus(0x01);
        ReportBreathStatus(0x02);
    }

    public void ReportBreathStatus(byte status)
    {
        Notify(MeldedexUuids.BreathManeuverCharacteristic, Payload(Item(0x30, status)));
    }

    public void ReportError(byte code)
    {
        Notify(MeldedexUuids.ErrorStatusCharacteristic, Payload(Item(0x90, code)));
    }

    private void StartOrStopTest(byte value)
    {
        if (value == 0)
        {
            _runningTest = 0;
            ReportBreathStatus(0x02);
            return;
        }
        // Tests other than the training need credits, or a time licence with days left.
        if (value != 4 && Credits <= 0 && !(Credits == -1 && LicenseDays > 0))
        {
            ReportError(0x88);
            return;
        }
        _runningTest = value;
        ReportBreathStatus(0x03);
    }

    private void SendDeviceInfo()
    {
        Notify(MeldedexUuids.DeviceInfoCharacteristic, Payload(
            Item(0x01, Encoding.ASCII.GetBytes(SerialNumber)), Item(0x02, FirmwareMajor, FirmwareMinor),
            Item(0x03, BitConverter.GetBytes(DeviceDays)), Item(0x04, BitConverter.GetBytes(SensorDays)),
            Item(0x05, QCStatus), Item(0x06, (byte)(QCEnabled ? 1 : 0)), Item(0x07, 3),
            Item(0x08, BitConverter.GetBytes(QCHours)), Item(0x09, BitConverter.GetBytes(TotalTests))));
    }

    /// <summary>
    /// Raises the notification on another thread, after those queued before it, as the radio
    /// would; one with a condition goes out only if the condition still holds then.
    /// </summary>
    private void Notify(Guid characteristic, byte[] data, Func<bool>? stillWanted = null)
    {
        lock (_queueLock)
        {
            _delivered = _delivered.ContinueWith(
                _ =>
                {
                    if (stillWanted?.Invoke() ?? true)
                    {
                        NotificationReceived?.Invoke(this, new DeviceNotificationEventArgs(characteristic, data));
                    }
                },
                TaskScheduler.Default);
        }
    }

    private static byte[] Item(byte id, params byte[] value) => new[] { id, (byte)value.Length }.Concat(value).ToArray();

    private static byte[] Payload(params byte[][] items) => new byte[] { 0 }.Concat(items.SelectMany(i => i)).ToArray();
}
