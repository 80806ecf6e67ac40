/*
 * Names the two transports a device can be reached over.
 */
namespace Meldedex.Device.Enums;

public enum ConnectionType
{
    Ble,
    Usb
}
