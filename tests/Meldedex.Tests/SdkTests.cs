using Meldedex.Common.Enums;
using Meldedex.Sdk;

namespace Meldedex.Tests;

public class SdkTests
{
    [Fact]
    public void Connect_ReadsTheStandInIntoProperties()
    {
        // Created unconnected, so the enumeration below performs the connection this test
        // observes.
        var standIn = new ConnectedStandIn(connect: false);
        IMeldedex? selected = null;
        standIn.Sdk.Selected += (_, e) => selected = e.Meldedex;

        standIn.Sdk.EnumerateFenoms();
        standIn.Settle();

        // Selected carries the same instance the SDK then holds as Meldedex.
        Assert.Same(standIn.Sdk.Meldedex, selected);
        var p = selected!.Properties;
        Assert.Equal("SN-STANDIN-01", p.SerialNumber);
        Assert.Equal((2, 7), (p.FirmwareVersionMajor, p.FirmwareVersionMinor));
        Assert.Equal((300, 120), (p.DeviceDaysUntilExpiration, p.SensorDaysUntilExpiration));
        Assert.Equal(QCStatus.Valid, p.QCStatus);
        Assert.False(p.IsQCEnabled);
        Assert.Equal(24, p.QCHoursUntilExpiration);
        Assert.Equal((short)42, p.TotalTestCount);
        Assert.Equal(22.5f, p.Temperature);
        Assert.Equal(101.325f, p.Pressure);
        Assert.Equal(45f, p.Humidity);
        Assert.Equal(80f, p.BatteryLevel);
        Assert.False(p.IsCharging);
        Assert.Equal(0, p.CreditsRemaining);
        Assert.True(selected.ReadyForTest);
        Assert.Equal("BLE", standIn.Sdk.deviceInfo.Type.ToString());
    }

    [Fact]
    public void TenSecondTest_ReportsFlowsScoreAndPurge()
    {
        var standIn = new ConnectedStandIn();
        standIn.Device.SetCredits(5);
        var meldedex = standIn.Meldedex;
        var flows = new List<(float, int)>();
        var states = new List<MeldedexState>();
        short? score = null;
        TestType? started = null;
        meldedex.TestStarted += (_, e) => started = e.TestType;
        meldedex.TestFlowRate += (_, e) => flows.Add((e.Rate, e.TimeRemaining));
        meldedex.TestCompleted += (_, e) => score = e.Score;
        standIn.Sdk.CurrentMeldedexUpdated += (_, e) => states.Add(e.Meldedex.State);

        meldedex.StartTestAsync(TestType.TenSecond).Wait();
        standIn.Settle();
        Assert.Equal(TestType.TenSecond, started);
        Assert.Equal(MeldedexState.Testing, meldedex.State);
        // The start command bytes are checked only for having been sent.
        Assert.True(standIn.Received(0, 0, 3, 0, 2));

        standIn.Device.Breathe(new[] { 3.0f, 3.1f }, 25);
        standIn.Settle();

        // Each flow sample carries the time remaining, which counts down to 0 on the last of the
        // two samples.
        Assert.Equal(new[] { (3.0f, 1), (3.1f, 0) }, flows);
        Assert.Equal((short)25, score);
        // Only states from Analyzing onward are compared, with repeats removed, so earlier updates
        // and duplicate notifications do not affect the result.
        Assert.Equal(new[] { MeldedexState.Analyzing, MeldedexState.Purging, MeldedexState.Idle },
            states.SkipWhile(s => s != MeldedexState.Analyzing).Distinct());
    }

    [Fact]
    public void CanPerformTests_NeedsCreditsAndDaysLeft()
    {
        var standIn = new ConnectedStandIn();
        // With no credits, no tests can be performed.
        Assert.False(standIn.Meldedex.CanPerformTests());

        standIn.Device.SetCredits(3);
        Assert.True(standIn.Meldedex.UpdateCredit().Result);
        Assert.True(standIn.Meldedex.CanPerformTests());

        // Negative sensor days block tests once UpdateDeviceInfo reads them. Negative device days
        // do the same after the sensor days are restored.
        standIn.Device.SensorDays = -1;
        standIn.Meldedex.UpdateDeviceInfo().Wait();
        standIn.Settle();
        Assert.False(standIn.Meldedex.CanPerformTests());

        standIn.Device.SensorDays = 1;
        standIn.Device.DeviceDays = -1;
        standIn.Meldedex.UpdateDeviceInfo().Wait();
        standIn.Settle();
        Assert.False(standIn.Meldedex.CanPerformTests());

        // A credit value of -1 with zero license days also blocks tests.
        standIn.Device.SetCredits(-1, licenseDays: 0);
        standIn.Meldedex.UpdateCredit().Wait();
        Assert.False(standIn.Meldedex.CanPerformTests());
    }

    [Fact]
    public void DeviceErrors_AreRaisedByKind()
    {
        var standIn = new ConnectedStandIn();
        var meldedex = standIn.Meldedex;
        var licenseErrors = new List<int>();
        var errors = new List<int>();
        meldedex.LicenseError += (_, e) => licenseErrors.Add(e.ErrorCode);
        meldedex.MeldedexError += (_, e) => errors.Add(e.ErrorCode);

        // The submitted license raises a LicenseError and leaves the credits at zero.
        meldedex.SubmitLicense("ABCD1234ABCD1234").Wait();
        standIn.Device.ReportBreathStatus(0x36);
        standIn.Device.ReportError(0x20);
        standIn.Device.ReportError(0x70);
        standIn.Settle();

        // Only the breath status reaches MeldedexError, and neither code sent through ReportError
        // appears there. Afterwards, NOSensorErrorOnConnect is set.
        Assert.Equal(new[] { 0xA1 }, licenseErrors);
        Assert.Equal(0, meldedex.Properties.CreditsRemaining);
        Assert.Equal(new[] { 0x36 }, errors);
        Assert.True(meldedex.NOSensorErrorOnConnect);
    }

    [Fact]
    public void Disconnect_ClearsTheMeldedexAndConnectsAgain()
    {
        var standIn = new ConnectedStandIn();
        var first = standIn.Meldedex;
        var disconnected = false;
        // The handler records the state at the moment Disconnected fires: no Meldedex in the SDK
        // and the device link down.
        standIn.Sdk.Disconnected += (_, _) => disconnected = standIn.Sdk.Meldedex == null && !standIn.Device.IsConnected;

        standIn.Manager.Disconnect();
        standIn.Settle();

        Assert.True(disconnected);
        Assert.NotSame(first, standIn.Sdk.Meldedex);
        Assert.True(standIn.Device.IsConnected);
        Assert.Equal(standIn.Device.SerialNumber, standIn.Meldedex.Properties.SerialNumber);
    }
}
