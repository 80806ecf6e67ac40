/*
 * Listens to the device manager for found and disconnected devices. EnumerateFenoms records
 * whether to connect automatically, starts a scan and returns the devices known so far. While that
 * flag is set and no Meldedex is held, a found device is connected, wrapped, announced through
 * Selected and initialised. A disconnect unhooks and clears the Meldedex and, if the flag is set,
 * starts a new scan.
 */
#nullable enable
using Meldedex.Device;
using Meldedex.Device.Enums;
using Meldedex.Logging;
using Meldedex.Sdk.Interfaces;

namespace Meldedex.Sdk;

/// <summary>
/// Finds devices through the device manager, connects the first one found (when asked to) and
/// tracks it as the current Meldedex until it disconnects. When connecting automatically, it scans
/// again after a disconnect or a failed connect.
/// </summary>
public class MeldedexSdk : IMeldedexSdk
{
    private readonly IDeviceManager _deviceManager;
    private bool _connectAutomatically;

    public MeldedexSdk(IDeviceManager deviceManager)
    {
        _deviceManager = deviceManager;
        _deviceManager.DeviceFound += OnDeviceFound;
        _deviceManager.DeviceDisconnected += OnDeviceDisconnected;
    }

    public IMeldedex? Meldedex { get; set; }

    public DeviceInfo deviceInfo { get; private set; } = new() { Type = DeviceType.None };

    public event EventHandler<MeldedexEventArgs>? Selected;
    public event EventHandler<MeldedexEventArgs>? Updated;
    public event EventHandler<MeldedexEventArgs>? CurrentMeldedexUpdated;
    public event EventHandler? Disconnected;

    public List<MeldedexInfo> EnumerateFenoms(bool connectAutomatically = true)
    {
        _connectAutomatically = connectAutomatically;
        _deviceManager.StartDeviceScanning();
        // The list is taken right after scanning starts, so it holds only the devices known by
        // then; later finds arrive only as events.
        return _deviceManager.EnumerateDevices().Select(d => new MeldedexInfo(d)).ToList();
    }

    private async void OnDeviceFound(object? sender, DeviceInfo foundDevice)
    {
        if (!_connectAutomatically || Meldedex != null) return;

        try
        {
            var device = await _deviceManager.Connect(foundDevice);
            var meldedex = new Meldedex(device);
            meldedex.MeldedexUpdated += OnMeldedexUpdated;
            deviceInfo = foundDevice;
            // The fields are set and Selected is raised before Initialize runs, so listeners see
            // the device before it has been initialised.
            Meldedex = meldedex;
            Selected?.Invoke(this, new MeldedexEventArgs(meldedex));
            await meldedex.Initialize();
        }
        catch (Exception ex)
        {
            // The handler is async void, so an exception must be caught here because nothing else
            // awaits it. The scan restarts only when auto-connect is on, since otherwise the
            // handler returned early.
            LoggerService.LogError(ex);
            _deviceManager.StartDeviceScanning();
        }
    }

    private void OnMeldedexUpdated(object? sender, MeldedexEventArgs e)
    {
        Updated?.Invoke(this, e);
        // Updated fires for any wrapped Meldedex that is still subscribed; CurrentMeldedexUpdated
        // fires only for the one held now.
        if (ReferenceEquals(e.Meldedex, Meldedex))
        {
            CurrentMeldedexUpdated?.Invoke(this, e);
        }
    }

    private void OnDeviceDisconnected(object? sender, EventArgs e)
    {
        if (Meldedex is Meldedex meldedex)
        {
            meldedex.MeldedexUpdated -= OnMeldedexUpdated;
        }
        Meldedex = null;
        Disconnected?.Invoke(this, EventArgs.Empty);
        if (_connectAutomatically) _deviceManager.StartDeviceScanning();
    }
}
