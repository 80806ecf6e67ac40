/*
 * Keeps a list of devices reported by an enumerator and holds at most one connected device. Both
 * constructors hook OnDeviceFound to the enumerator, which adds each new id to Devices and passes
 * every report on, repeats included, through DeviceFound. Connect builds the device through the
 * factory (a BLE one by default) and stores it only once it has connected. Disconnect disposes it,
 * clears it and raises DeviceDisconnected.
 */
using Meldedex.Device.Enums;
using Meldedex.Device.Windows;
using Meldedex.Logging;
using Windows.Devices.Bluetooth;

namespace Meldedex.Device;

/// <summary>
/// Finds devices through an enumerator and connects one at a time. By default it scans for
/// Bluetooth LE advertisements and connects a BleDevice.
/// </summary>
public class DeviceManager : IDeviceManager
{
    private readonly IDeviceEnumerator _enumerator;
    private readonly Func<DeviceInfo, Task<IDevice>> _createDevice;

    public DeviceManager()
    {
        _enumerator = new BleEnumerator();
        _createDevice = CreateBleDevice;
        _enumerator.DeviceFound += OnDeviceFound;
    }

    /// <summary>
    /// Uses the given enumerator, and the function to get the device for a found one.
    /// </summary>
    public DeviceManager(IDeviceEnumerator enumerator, Func<DeviceInfo, Task<IDevice>> createDevice)
    {
        _enumerator = enumerator;
        _createDevice = createDevice;
        _enumerator.DeviceFound += OnDeviceFound;
    }

    public IDevice Device { get; private set; }
    public List<DeviceInfo> Devices { get; } = new();
    public DeviceInfo? LastConnectedDeviceInfo { get; private set; }
    public bool IsConnected => Device != null;

    public event EventHandler? DeviceDisconnected;
    public event EventHandler<DeviceInfo>? DeviceFound;

    public void StartDeviceScanning()
    {
        _enumerator.StartScanning();
    }

    public List<DeviceInfo> EnumerateDevices()
    {
        // Returns a new list, so a caller's changes don't touch Devices and later finds don't show
        // up in a list already returned.
        return Devices.ToList();
    }

    public async Task<IDevice> Connect(DeviceInfo deviceInfo, bool enableNotifications = true)
    {
        // If creating or connecting throws, Device and LastConnectedDeviceInfo keep their earlier
        // values.
        var device = await _createDevice(deviceInfo);
        await device.Connect(enableNotifications);
        Device = device;
        LastConnectedDeviceInfo = deviceInfo;
        LoggerService.LogInfo($"Connected to {deviceInfo.Name} ({deviceInfo.Id}).");
        return device;
    }

    public void Disconnect()
    {
        // This makes a repeated call do nothing and raise no event, for example when the native
        // handler below fires after a manual Disconnect.
        if (Device == null) return;
        Device.Dispose();
        Device = null;
        LoggerService.LogInfo("Device disconnected.");
        DeviceDisconnected?.Invoke(this, EventArgs.Empty);
    }

    private void OnDeviceFound(object? sender, DeviceInfo deviceInfo)
    {
        if (Devices.All(d => d.Id != deviceInfo.Id))
        {
            Devices.Add(deviceInfo);
        }
        DeviceFound?.Invoke(this, deviceInfo);
    }

    private async Task<IDevice> CreateBleDevice(DeviceInfo deviceInfo)
    {
        var nativeDevice = await BluetoothLEDevice.FromBluetoothAddressAsync(deviceInfo.BLEaddress);
        nativeDevice.ConnectionStatusChanged += (sender, _) =>
        {
            // A drop counts only when sender is the NativeDevice of the Device held now; a drop
            // from any other native device does nothing here.
            if (sender.ConnectionStatus == BluetoothConnectionStatus.Disconnected && ReferenceEquals(Device?.NativeDevice, sender))
            {
                Disconnect();
            }
        };
        return new BleDevice(nativeDevice);
    }
}
