/*
 * Builds characteristic payloads by hand and checks that each decoder reads its items and rejects
 * bad input. Item writes an id byte, a length byte and then the value. Payload puts one leading
 * byte before the concatenated items, so Item(0x02, 3, 1) becomes 02 02 03 01 after that first
 * byte.
 */
using System.Text;
using Meldedex.Device.DeviceCharacteristics;

namespace Meldedex.Tests;

public class DecoderTests
{
    private static byte[] Item(byte id, params byte[] value) => new[] { id, (byte)value.Length }.Concat(value).ToArray();

    private static byte[] Payload(params byte[][] items) => new byte[] { 0 }.Concat(items.SelectMany(i => i)).ToArray();

    [Fact]
    public void DeviceInformation_DecodesAndRejects()
    {
        var info = DeviceInformation.Decode(Payload(Item(0x01, Encoding.ASCII.GetBytes("SN9")), Item(0x02, 3, 1),
            Item(0x03, BitConverter.GetBytes((short)-2)), Item(0x05, 2), Item(0x06, 1), Item(0x09, BitConverter.GetBytes((short)7))));

        Assert.Equal("SN9", info.SerialNumber);
        Assert.Equal(((byte?)3, (byte?)1), (info.FirmwareVersionMajor, info.FirmwareVersionMinor));
        Assert.Equal((short)-2, info.DeviceDaysUntilExpiration);
        // No sensor-days item was written, so that property stays null rather than becoming zero.
        Assert.Null(info.SensorDaysUntilExpiration);
        Assert.Equal((byte)2, info.QCStatus);
        Assert.True(info.IsQCEnabled);
        Assert.Equal((short)7, info.TotalTestCount);
        // A firmware item with one byte where major and minor need two is rejected. A zero-filled
        // buffer and an empty array are rejected too.
        Assert.Throws<ArgumentException>(() => DeviceInformation.Decode(Payload(Item(0x02, 3))));
        Assert.Throws<ArgumentException>(() => DeviceInformation.Decode(new byte[1 + 2 * 9 + 29 + 1]));
        Assert.Throws<ArgumentException>(() => DeviceInformation.Decode(Array.Empty<byte>()));
    }

    [Fact]
    public void CreditsInfo_DecodesAndRejects()
    {
        var credits = CreditsInfo.Decode(Payload(Item(0x40, BitConverter.GetBytes(-1)), Item(0x41, BitConverter.GetBytes((short)30))));

        Assert.Equal(-1, credits.Credits);
        Assert.Equal((short)30, credits.LicenseDaysUntilExpiration);
        // A credits item of two bytes, where an int needs four, is rejected.
        Assert.Throws<ArgumentException>(() => CreditsInfo.Decode(Payload(Item(0x40, 1, 0))));
        Assert.Throws<ArgumentException>(() => CreditsInfo.Decode(new byte[12]));
    }

    [Fact]
    public void BreathManeuverInfo_DecodesAndRejects()
    {
        var breath = BreathManeuverInfo.Decode(Payload(Item(0x30, 0x07), Item(0x31, BitConverter.GetBytes(2.5f)), Item(0x32, 4), Item(0x33, BitConverter.GetBytes((short)31))));

        Assert.Equal((byte)0x07, breath.Status);
        Assert.Equal(2.5f, breath.Flow);
        Assert.Equal((byte)4, breath.TimeRemaining);
        Assert.Equal((short)31, breath.Score);
        // A one-byte score item is rejected, because the score is read as a short.
        Assert.Throws<ArgumentException>(() => BreathManeuverInfo.Decode(Payload(Item(0x33, 31))));
        Assert.Throws<ArgumentException>(() => BreathManeuverInfo.Decode(new byte[18]));
    }

    [Fact]
    public void StatusAndErrorInfo_SkipOtherItems()
    {
        // An item with a different id placed first is skipped, and each decoder still finds its
        // own item.
        Assert.Equal((byte)'K', DeviceStatusInfo.Decode(Payload(Item(0x11, 1), Item(0x10, (byte)'K'))).StatusCode);
        Assert.Equal((byte)0x33, ErrorInfo.Decode(Payload(Item(0x91, 5), Item(0x90, 0x33))).ErrorCode);
    }
}
