/*
 * Watches BLE advertisements and raises DeviceFound once, for the first device that advertises the
 * Meldedex service either by full UUID or by its 32-bit short form. StartScanning resets the
 * shared found flag and starts the watcher. If the radio is off, it instead sets a pending flag,
 * and BluetoothStateChanged uses that flag to start the watcher once Bluetooth is on. HandleDevice
 * claims the find under a lock, notifies subscribers, then stops the watcher and waits for it to
 * report Stopped.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Windows.Devices.Bluetooth;
using Windows.Devices.Bluetooth.Advertisement;
using Windows.Devices.Radios;
using Meldedex.Device.Enums;
using Meldedex.Logging;
using System.Runtime.InteropServices.WindowsRuntime;

namespace Meldedex.Device.Windows;

internal class BleEnumerator : IDeviceEnumerator
{
    /// <summary>
    /// Set when a scan is requested or interrupted while the radio is off. StopScanning clears it,
    /// so a later enable event does not restart a scan nobody wants.
    /// </summary>
    private bool _shouldStartWatcherOnBluetoothEnabled;
    /// <summary>
    /// Static, so a find by any instance silences all of them until StartScanning resets it.
    /// </summary>
    private static bool _deviceFound;
    private static readonly object DeviceFoundLock = new();
    private readonly BluetoothLEAdvertisementWatcher _watcher = new();

    public BleEnumerator()
    {
        _watcher.Received += Watcher_Received;
        WindowsBluetoothService.Instance.OnBluetoothStateChanged += BluetoothStateChanged;
    }

    public event EventHandler<DeviceInfo>? DeviceFound;

    /// <summary>
    /// Returns false when there is no default adapter, and also when no radio is returned, since a
    /// null radio state is not equal to On.
    /// </summary>
    public static async Task<bool> IsBluetoothEnabled()
    {
        BluetoothAdapter? adapter = await BluetoothAdapter.GetDefaultAsync();
        if (adapter == null) return false;
        Radio? radio = await adapter.GetRadioAsync();
        return radio?.State == RadioState.On;
    }

    public async void StartScanning()
    {
        // Reset before the await so the new scan is not blocked by the previous result.
        _deviceFound = false;

        if (await IsBluetoothEnabled())
        {
            LoggerService.LogDebug("Starting BLE scanning.");
            _watcher.Start();
        }
        else
        {
            LoggerService.LogDebug("Could not start BLE scanning : Bluetooth is not on.");
            _shouldStartWatcherOnBluetoothEnabled = true;
        }
    }

    public void StopScanning()
    {
        _watcher.Stop();
        _shouldStartWatcherOnBluetoothEnabled = false;
        LoggerService.LogDebug("Stopped BLE scanning.");
    }

    protected virtual void OnDeviceFound(DeviceInfo e)
    {
        DeviceFound?.Invoke(this, e);
    }

    private void BluetoothStateChanged(object? sender, bool newState)
    {
        LoggerService.LogDebug($"Bluetooth state changed to : {newState}.");

        if (newState == true)
        {
            if(_shouldStartWatcherOnBluetoothEnabled == true)
            {
                LoggerService.LogDebug("Starting BLE scanning after bluetooth enabled event.");
                _watcher.Start();
            }
        }
        else
        {
            // Only a running watcher is stopped and re-flagged, so turning Bluetooth off while
            // idle does not cause a later automatic start.
            if (_watcher.Status == BluetoothLEAdvertisementWatcherStatus.Started)
            {
                LoggerService.LogDebug("Stopping BLE scanning after bluetooth off event.");
                _watcher.Stop();
                _shouldStartWatcherOnBluetoothEnabled = true;
            }
        }
    }

    private void Watcher_Received(BluetoothLEAdvertisementWatcher sender, BluetoothLEAdvertisementReceivedEventArgs args)
    {
        // Unlocked early exit that drops most advertisements after a find; the locked check in
        // HandleDevice is the one that decides.
        if (_deviceFound) return;
        // Uppercase hex without padding, e.g. 0x1A2B becomes "1A2B", giving an ID such as
        // "BLE/1A2B/Name".
        string bluetoothAddress = args.BluetoothAddress.ToString("X");

        string localName = args.Advertisement.LocalName;
        string deviceId = $"BLE/{bluetoothAddress}/{localName}";
        LoggerService.LogDebug($"Advertisement received: {localName} (ID: {deviceId}).");

        // Check if the full service ID is advertised.
        if (args.Advertisement.ServiceUuids.Contains(MeldedexUuids.Service))
        {
            HandleDevice(deviceId, localName, args.BluetoothAddress);
        }
        else
        {
            // Check if the short service ID is advertised instead.
            foreach (Guid serviceGuid in args.Advertisement.ServiceUuids)
            {
                byte[] guidBytes = serviceGuid.ToByteArray();
                // The first four GUID bytes hold its first 32-bit field, so
                // 0000180d-0000-1000-8000-00805f9b34fb reads as 0x180D here.
                UInt32 serviceShortId = BitConverter.ToUInt32(guidBytes, 0);
                if (serviceShortId == MeldedexUuids.ShortService)
                {
                    HandleDevice(deviceId, localName, args.BluetoothAddress);
                    // One matching UUID is enough, so the remaining ones are not examined.
                    break;
                }
            }
        }
    }

    private void HandleDevice(string deviceId, string deviceName, ulong bluetoothAddress)
    {
        // Checked and set in one step, so of two advertisements arriving together on different
        // threads only the first reports the device.
        lock (DeviceFoundLock)
        {
            if (_deviceFound) return;
            _deviceFound = true;
        }
        // Type stays None; only the ID, the advertised name and the raw 64-bit address come from
        // the advertisement.
        DeviceInfo info = new()
        {
            Id = deviceId,
            Type = DeviceType.None,
            Name = deviceName,
            BLEaddress = bluetoothAddress
        };
        LoggerService.LogInfo($"New device found: {deviceName} (ID: {deviceId}).");
        OnDeviceFound(info);
        // Stopped only after subscribers have been notified, so a handler runs while
        // advertisements may still arrive; the flag set above turns them away.
        _watcher.Stop();

        // Wait until status is updated.
        while (_watcher.Status != BluetoothLEAdvertisementWatcherStatus.Stopped) {
        }
    }
}
