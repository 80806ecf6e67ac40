/*
 * Numeric codes that Meldedex writes into command frames: commands, request sub-commands,
 * breath-maneuver values and a provisioning sub-command, plus a validity flag.
 */
namespace Meldedex.Sdk.Enums;

internal class DeviceControls 
{

    /// <summary>
    /// ResetQCValidityPeriod sends this int as four bytes, FF FF FF FF.
    /// </summary>
    public const int QCFailedValidityFlag = -1; 
    
    public enum Commands : ushort
    {
        RequestData = 0,
        DebugData,
        DebugManeuver,
        ProvisioningData,
        CalibrationData
    }

    public enum RequestDataSubCommands : ushort
    {
        DeviceService = 0,
        DeviceInfo,
        EnviromentalInfo,
        BreathManeuver,
        QualityControl,
        Logs = 6,
        DateTime = 9,
        Calibration = 10
    }

    public enum RequestDataBreathManeuverValues : byte
    {
        StopTest = 0,
        StartSixSecondTest,
        StartTenSecondTest,
        StartQualityControlTest,
        StartTraining
    }

    /// <summary>
    /// Unlike RequestDataSubCommands, this is written as a single byte after the two-byte command.
    /// </summary>
    public enum ProvisioningDataSubCommands : byte
    {
        License = 5
    }
}
