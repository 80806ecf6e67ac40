/*
 * Holds one snapshot of a device's identity, firmware, QC state, license credits and expiry
 * counters, test total and latest sensor readings, plus two shared constants. Most members are
 * nullable, so a value can be absent rather than zero.
 */
using Meldedex.Common.Enums;

namespace Meldedex.Common;

public class MeldedexProperties
{
    #region device constants


    public const int CriticalBatteryLevel = 5;// battery level threshold for abort test 5 = 5%
    public const int SubscriptionLicenseCreditsFlag = -1; // Subscription License credit-flag

    #endregion device constants

    #region deviceInfo

    public string? SerialNumber { get; set; }

    public int? FirmwareVersionMajor { get; set; }

    public int? FirmwareVersionMinor { get; set; }

    public int? DeviceDaysUntilExpiration { get; set; }

    public int? SensorDaysUntilExpiration { get; set; }

    #endregion deviceInfo

    #region deviceStatus

    public QCStatus? QCStatus { get; set; }

    /// <summary>
    /// Non-nullable, so an unset flag reads as false and cannot be told apart from a reported
    /// false.
    /// </summary>
    public bool IsQCEnabled { get; set; }

    /// <summary>
    /// Defaults to 0 when never assigned.
    /// </summary>
    public int PcbaVersion { get; set; }

    #endregion deviceStatus

    #region tenatInfo

    public int? CreditsRemaining { get; set; }

    public int? LicenseDaysUntilExpiration { get; set; }

    public int? QCHoursUntilExpiration { get; set; }

    #endregion tenatInfo

    #region statistics

    /// <summary>
    /// A short holds at most 32767.
    /// </summary>
    public short? TotalTestCount { get; set; }

    #endregion statistics

    #region latestReadings

    public float? Temperature { get; set; }
    public float? Humidity { get; set; }
    public float? Pressure { get; set; }
    public float? BatteryLevel { get; set; }
    /// <summary>
    /// Defaults to false when never assigned, unlike the nullable readings above.
    /// </summary>
    public bool IsCharging { get; set; }

    #endregion latestReadings
}
