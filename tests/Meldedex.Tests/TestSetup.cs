using System.Runtime.CompilerServices;
using Meldedex.App.WPF.Services.Navigation;
using Meldedex.App.WPF.Services.PopUp;
using Meldedex.App.WPF.Services.Sound;
using Meldedex.Common.Enums;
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

/// <summary>
/// Records navigation, sounds and error pop-ups in place of the WPF frame, media player and windows.
/// </summary>
internal sealed class RecordingScreens : INavigationService, ISoundService, IErrorPopUpService
{
    public List<string> Pages { get; } = new();

    public List<string> Errors { get; } = new();

    public void ShowError(string message, string title) => Errors.Add(message);

    public void ShowError(string message) => Errors.Add(message);

    public void GoTo(string view) => Pages.Add(view);

    public void GoToBreathTest(TestType testType) => Pages.Add($"BreathTest:{testType}");

    public void Refresh()
    {
    }

    public void Play(SoundsEnum se)
    {
    }

    public void Play(float gaugeData)
    {
    }

    public bool StopAll() => true;
}
