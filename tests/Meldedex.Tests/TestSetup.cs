using System.Runtime.CompilerServices;
using Meldedex.Device;
using Meldedex.Logging;
using Meldedex.Sdk;
using Meldedex.Stubs.DeviceStandIn;
using Serilog.Events;

namespace Meldedex.Tests;

internal static class TestSetup
{
    [ModuleInitializer]
    internal static void InitializeLogger()
    {
        LoggerService.Initialize(LogEventLevel.Warning, Directory.CreateTempSubdirectory("meldedex-test-logs").FullName, 1_000_000, 2);
    }
}

/// <summary>
/// The SDK over the stand-in device, joined as the program joins it: MeldedexSdk over a
/// DeviceManager whose enumerator finds the stand-in.
/// </summary>
public sealed class ConnectedStandIn
{
    public ConnectedStandIn(bool connect = true)
    {
        Manager = new DeviceManager(new StandInDeviceEnumerator(Device), _ => Task.FromResult<IDevice>(Device));
        Sdk = new MeldedexSdk(Manager);
        if (connect)
        {
            Sdk.EnumerateFenoms();
            Settle();
        }
    }

    public StandInDevice Device { get; } = new();
    public DeviceManager Manager { get; }
    public MeldedexSdk Sdk { get; }
    public IMeldedex Meldedex => Sdk.Meldedex!;

    /// <summary>
    /// Waits until the stand-in has raised every notification, including those that the handlers
    /// asked for.
    /// </summary>
    public void Settle()
    {
        Task delivered;
        do
        {
            delivered = Device.Delivered;
            Assert.True(delivered.Wait(TimeSpan.FromSeconds(5)));
        } while (delivered != Device.Delivered);
    }

    public bool Received(params byte[] command) => Device.Commands.Any(c => c.SequenceEqual(command));
}
