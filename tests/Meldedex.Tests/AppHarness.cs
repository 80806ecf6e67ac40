using Meldedex.App.WPF.Services;
using Meldedex.App.WPF.Services.Cache;
using Meldedex.App.WPF.Services.Results;

namespace Meldedex.Tests;

/// <summary>
/// The program's own start objects as far as Linux runs them: MeldedexService.Db over a temporary
/// LiteDB file, the caches over it, and MeldedexService.sdk over the stand-in device.
/// </summary>
public sealed class AppHarness : IDisposable
{
    public AppHarness(bool connect = true)
    {
        MeldedexService.Db = Database.Selector;
        DeviceCacheService.Instance = new DeviceCacheService(Database.Selector);
        QCDeviceCacheService.Instance = new QCDeviceCacheService(Database.Selector);
        ResultsService.Instance = new ResultsService(Database.Selector);
        StandIn = new ConnectedStandIn(connect);
        MeldedexService.sdk = StandIn.Sdk;
    }

    public TempDatabase Database { get; } = new();

    public ConnectedStandIn StandIn { get; }

    public void Dispose()
    {
        MeldedexService.sdk = null;
        Database.Dispose();
    }
}
