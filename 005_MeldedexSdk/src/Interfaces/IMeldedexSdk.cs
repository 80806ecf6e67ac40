/*
 * Contract for listing devices, which connects automatically by default, exposing the current
 * IMeldedex and its device info, and signalling selection, updates and disconnection.
 */
#nullable enable
using Meldedex.Device.Enums;

namespace Meldedex.Sdk.Interfaces;

public interface IMeldedexSdk
{
    public IMeldedex? Meldedex { get; set; }
    DeviceInfo deviceInfo { get; }

    event EventHandler<MeldedexEventArgs> Selected;
    event EventHandler<MeldedexEventArgs> Updated;
    event EventHandler<MeldedexEventArgs> CurrentMeldedexUpdated;
    event EventHandler Disconnected;

    List<MeldedexInfo> EnumerateFenoms(bool connectAutomatically = true);
}
