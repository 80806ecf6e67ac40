// Stand-in: an enumerator that "finds" one stand-in measuring device instead of scanning Bluetooth LE.
using Meldedex.Device;
using Meldedex.Device.Enums;

namespace Meldedex.Stubs.DeviceStandIn;

public class StandInDeviceEnumerator : IDeviceEnumerator
{
    public StandInDeviceEnumerator(StandInDevice device)
    {
        Device = device;
    }

    public StandInDevice Device { get; }

    public bool IsScanning { get; private set; }

    public event EventHandler<DeviceInfo>? DeviceFound;

    public void StartScanning()
    {
        IsScanning = true;
        DeviceFound?.Invoke(this, Device.Info);
    }

    public void StopScanning()
    {
        IsScanning = false;
    }
}
