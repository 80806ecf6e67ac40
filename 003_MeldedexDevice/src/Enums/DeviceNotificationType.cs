/*
 * Assigns each notification kind a fixed number from 1 to 6.
 */
namespace Meldedex.Device.Enums;

public enum DeviceNotificationType
{
    DeviceInformation = 1,
    EnvironmentalInformation = 2,
    DeviceStatus = 3,
    BreathManeuver = 4,
    ErrorStatus = 5,
    DebugMessage = 6
}
