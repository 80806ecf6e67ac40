namespace Meldedex.Device.Enums;

/// <summary>
/// How the measuring device is linked to the host.
/// </summary>
public enum DeviceType
{
    /// <summary>
    /// Android device paired via BLE
    /// </summary>
    BLE,

    /// <summary>
    /// Windows device connected via USB
    /// </summary>
    USB,

    /// <summary>
    /// No link known yet
    /// </summary>
    None
}
