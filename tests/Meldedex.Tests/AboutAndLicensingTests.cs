using System.Text;
using Meldedex.App.WPF.Services.ExternalProcesses;
using Meldedex.App.WPF.Services.SoftwareVersion;
using Meldedex.App.WPF.ViewModels;
using Meldedex.Sdk;

namespace Meldedex.Tests;

public class AboutAndLicensingTests
{
    private sealed class FixedVersion : ISoftwareVersionService
    {
        public string GetSoftwareVersion() => "1.4.2.317";
    }

    [Fact]
    public void WellFormedKey_ReachesTheDeviceWhichRefusesIt()
    {
        using var app = new AppHarness();
        var refused = new TaskCompletionSource<int>();
        app.StandIn.Meldedex.LicenseError += (_, e) => refused.TrySetResult(e.ErrorCode);
        var licensing = new LicenseSettingViewModel { LicenseKey = "ABCD-1234-EFGH-5678" };

        licensing.SaveLicenseKeyCommand.Execute(null);

        Assert.True(refused.Task.Wait(TimeSpan.FromSeconds(5)));
        Assert.Equal(0xA1, refused.Task.Result);
        Assert.True(app.StandIn.Received(new byte[] { 3, 0, 5 }.Concat(Encoding.ASCII.GetBytes("ABCD1234EFGH5678")).ToArray()));
        Assert.Equal(0, app.StandIn.Meldedex.Properties.CreditsRemaining);
    }

    [Fact]
    public void Licensing_RefusesBadKeysAndMissingDevices()
    {
        using var app = new AppHarness(connect: false);
        var licensing = new LicenseSettingViewModel { LicenseKey = "ABCD-1234-EFGH-5678" };

        licensing.SaveLicenseKeyCommand.Execute(null);
        Assert.Equal("Connect a device to enter a licence key.", licensing.MessageText);

        licensing.LicenseKey = "abcd-1234";
        licensing.SaveLicenseKeyCommand.Execute(null);
        Assert.Equal("This licence key is not valid.", licensing.MessageText);
        // Neither the missing device nor the malformed key causes any command to be sent.
        Assert.Empty(app.StandIn.Device.Commands);
    }

    [Fact]
    public void DeviceLogs_ArriveUntilStopped()
    {
        var standIn = new ConnectedStandIn();
        var lines = new List<string>();
        var stopAfter = int.MaxValue;
        standIn.Meldedex.LogReceived += (_, e) =>
        {
            lines.Add(e.Log);
            if (lines.Count == stopAfter) standIn.Meldedex.StopDownloadingLogs();
        };

        standIn.Meldedex.StartDownloadLogs().Wait();
        standIn.Settle();
        Assert.Equal(standIn.Device.LogLines, lines);

        lines.Clear();
        stopAfter = 1;
        standIn.Meldedex.StartDownloadLogs().Wait();
        standIn.Settle();
        Assert.Equal(new[] { "boot ok" }, lines);
        // Bytes 0,0 and 6,0 are the little-endian command 0 and sub-command 6, and the final 0
        // turns log sending off.
        Assert.True(standIn.Received(0, 0, 6, 0, 0));
    }

    [Fact]
    public void ApplicationVersion_DropsTheLastPart()
    {
        Assert.Equal("1.4.2", new AboutViewModel(new FixedVersion(), ExternalProcessesService.Instance).ApplicationVersion);
    }
}
