using Meldedex.Common.Enums;

namespace Meldedex.App.WPF.Models;

/// <summary>
/// A saved breath test joined with the serial number of the device that ran it.
/// </summary>
public class Result
{
    public Result(string testType, string deviceType, string serialNumber)
    {
        TestType = testType;
        DeviceType = deviceType;
        SerialNumber = serialNumber;
    }

    public string TestType { get; }
    public string DeviceType { get; }
    public string SerialNumber { get; }
    public DateTime TestDateTime { get; set; }
    public int Score { get; set; }
    public QCStatus QCStatus { get; set; }
}
