using Meldedex.Device.Enums;

namespace Meldedex.Device;

public interface IDeviceManager
{
    IDevice Device { get; }
    /// <summary>
    /// This returns a mutable List, so callers can change its contents.
    /// </summary>
    List<DeviceInfo> Devices { get; }
    DeviceInfo? LastConnectedDeviceInfo { get; }
    bool IsConnected { get; }
    
    event EventHandler? DeviceDisconnected;
    event EventHandler<DeviceInfo>? DeviceFound;
    
    void StartDeviceScanning();
    
    List<DeviceInfo> EnumerateDevices();
        
    /// <summary>
    /// Connects to the device described by the given <see cref="DeviceInfo"/>.
    /// </summary>
    Task<IDevice> Connect(DeviceInfo deviceInfo, bool enableNotifications = true);
        
    void Disconnect();    
}
