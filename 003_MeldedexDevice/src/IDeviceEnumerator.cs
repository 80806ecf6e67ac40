/*
 * Contract for starting and stopping a scan that reports devices through DeviceFound.
 */
using Meldedex.Device.Enums;

namespace Meldedex.Device;

public interface IDeviceEnumerator
{
    event EventHandler<DeviceInfo>? DeviceFound;
    void StartScanning();
    void StopScanning();
}
