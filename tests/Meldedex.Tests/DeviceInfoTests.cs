using Meldedex.App.WPF.Utils;
using Meldedex.Common;

namespace Meldedex.Tests;

public class DeviceInfoTests
{
    [Fact]
    public void DeviceInfo_ShowsTheStandInsFirmwareAndSerial()
    {
        var standIn = new ConnectedStandIn();
        var properties = standIn.Meldedex.Properties;

        Assert.Equal("2.7", properties.GetFirmwareVersion());
        Assert.Equal("SN-STANDIN-01", properties.GetSerialNumber());
        // On null these extensions give an empty string instead of throwing.
        Assert.Equal(string.Empty, ((MeldedexProperties)null!).GetFirmwareVersion());
        Assert.Equal(string.Empty, ((MeldedexProperties)null!).GetSerialNumber());
    }
}
