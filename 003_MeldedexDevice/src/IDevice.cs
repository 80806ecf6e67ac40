using System.Threading.Tasks;
using Windows.Devices.Bluetooth.GenericAttributeProfile;

namespace Meldedex.Device;

public interface IDevice
{
    /// <summary>
    /// Get the native device implementation
    /// </summary>
    /// <remarks>
    /// If we return the Device property from the Ble and Usb Devices
    /// we would then need to cast in the application.
    /// This was cleaner to just return the base concrete type as an object
    /// for the App to worry about casting to the necessary type.
    /// </remarks>
    object NativeDevice { get; }

    /// <summary>
    /// Notifications are enabled unless false is passed.
    /// </summary>
    Task Connect(bool enableNotifications = true);
    Task<bool> Send(byte[] data);

    public Task<byte[]> ReadCharacteristicAsync(Guid characteristicUuid);
    
    /// <summary>
    /// Dispose is declared directly rather than through IDisposable, so a using statement cannot
    /// take an IDevice.
    /// </summary>
    void Dispose();
    event EventHandler<DeviceNotificationEventArgs>? NotificationReceived;
}
