namespace Meldedex.Device.Enums;

/// <summary>
/// A device found while scanning: its id, link type, advertised name and Bluetooth address.
/// </summary>
public class DeviceInfo
{
    public string Id { get; set; }
    public DeviceType Type { get; set; }
    public string Name { get; set; }
    public ulong BLEaddress { get; set; }
}
