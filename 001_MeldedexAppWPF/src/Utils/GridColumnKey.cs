/*
 * String keys for data grid columns. Each constant's value equals its own name, so renaming a
 * constant does not change the string it holds, and changing a value breaks any lookup that
 * matches on that string.
 */
namespace Meldedex.App.WPF.Utils;
public static class GridColumnKey
{
    public const string SerialNumber = "SerialNumber";
    public const string Status = "Status";
    public const string UserName = "UserName";
    public const string Score = "Score";
    public const string Result = "Result";
    public const string Date = "Date";
    public const string TestType = "TestType";
    public const string ConnectionType = "ConnectionType";
    public const string ErrorMessage = "ErrorMessage";
    public const string FirmwareVersion = "FirmwareVersion";
    public const string SoftwareVersion = "SoftwareVersion";
    public const string Humidity = "Humidity";
    public const string Pressure = "Pressure";
    public const string Temperature = "Temperature";
}
