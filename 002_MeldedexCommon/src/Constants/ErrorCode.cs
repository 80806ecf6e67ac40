namespace Meldedex.Common.Constants;

/// <summary>
/// Error and status codes sent by the device. The high hex digit groups codes by area, which is
/// what the E- display code splits on.
/// </summary>
public enum ErrorCode
{
    Code00Ok                  = 0x00,    /*!< operation ok */
    Code01BeginningFlush      = 0x01,    /*!< beginning new test */
    Code02Ready               = 0x02,    /*!< ready for test */
    Code03BeginBreath         = 0x03,    /*!< breath can begin */
    Code04StopBreath          = 0x04,    /*!< end your breath now */
    Code05Calculating         = 0x05,    /*!< breath ended, calculating result */
    Code06CalculateFailed     = 0x06,    /*!< meldedex calculate failed */
    Code07CalculateSuccess    = 0x07,    /*!< FeNO calculated successfully => result should be in message */
    Code08SystemError         = 0x08,    /*!< system error */
    Code09SystemError         = 0x09,    /*!< system error */
    Code0ASystemError         = 0x0A,    /*!< system error */
    Code0BSystemError         = 0x0B,    /*!< system error */
    Code0CDeviceExpiryLessThan60 = 0x0C, /*!< device expiry is under warning limit */
    Code0DDeviceExpired       = 0x0D,    /*!< device has expired */
    Code0ESystemError         = 0x0E,    /*!< system error */
    Code11SampleFlowOutOfTolerance = 0x11, /*!< sample flow outside of tolerance */
        
    Code20SensorsGood         = 0x20,    /*!< all the sensors are good */
    Code21TempHigh            = 0x21,    /*!< temperature too high */
    Code22TempLow             = 0x22,    /*!< temperature too low */
    Code23HumidityHigh        = 0x23,    /*!< humidity too high */
    Code24HumidityLow         = 0x24,    /*!< humidity too low */
    Code25PressureLow         = 0x25,    /*!< pressure too low */
    Code26PressureHigh        = 0x26,    /*!< pressure too high */
    Code27HumidityNearLow     = 0x27,    /*!< humidity near low */
        
    Code30BreathFlow          = 0x30,    /*!< breath flow ok */
    Code31BreathFlowMax       = 0x31,    /*!< breath flow above max */
    Code32BreathFlowMin       = 0x32,    /*!< breath flow below min */
    Code33BreathFlowHigh      = 0x33,    /*!< breath flow too high */
    Code34BreathFlowLow       = 0x34,    /*!< breath flow too low */
    Code35BreathFlowUnstable  = 0x35,    /*!< breath flow withing range, but too unstable */
    Code36BreathFlowTooLong   = 0x36,    /*!< breath taking too long */
    Code37BreathFlowUnexpected= 0x37,    /*!< breath flow out of range - repeat test */
        
    Code40BatteryVoltageTooHigh = 0x40,  /*!< battery voltage too high (warning) */
    Code41BatteryVoltageTooLow  = 0x41,  /*!< battery voltage too low (warning) */
    Code42BatteryChargeLow    = 0x42,   /*!< battery charge low (warning) */
    Code43BatteryChargeGreaterThan20  = 0x43, /*!< Battery charge greater than 20% (ok) */
    Code44BatteryChargeLessThan20= 0x44, /*!< Battery charge less than 20% */
    Code45BatteryChargeLessThan5Critical = 0x45, /*!< Battery charge less than 5% (critical) */

    /// <summary>
    /// Codes 0x50 to 0x52 cover the connection to the device and carry no comments from the device
    /// list.
    /// </summary>
    Code50NoDeviceConnected    = 0x50,
    Code51BluetoothError      = 0x51,
    Code52IncompleteAppHandshake = 0x52,

    Code60CannotReachSpiFlash = 0x60,    /*!< SPI flash error */
    Code61SpiFlashError       = 0x61,    /*!< SPI flash error */
    Code62FlashChecksumFailed = 0x62,    /*!< Flash checksum failed - settings invalid => use defaults */
    Code63MemoryFull          = 0x63,    /*!< Memory full - no space to save */
        
    Code70NoSensorMissing     = 0x70,    /*!< NO sensor is not connected */
    Code71NoSensorCommFailed  = 0x71,    /*!< NO sensor communication failed */
    /// <summary>
    /// With no value set, these two take the next values, 0x72 and 0x73; inserting a member above
    /// them would shift both.
    /// </summary>
    Code72NoSensorExpiring,              /*!< NO sensor is expiring after a certain number of tests */
    Code73NoSensorExpired,               /*!< NO sensor has expired, must be changed before use */
    Code74NoSensorError       = 0x74,    /*!< NO sensor is not working properly */
        
    Code75BreathSensorError   = 0x75,    /*!< Breath sensor not working */
    Code76NSampleFlowSensorError = 0x76, /*!< Sample flow sensor not working */
    Code77PressureSensorError = 0x77,    /*!< Pressure sensor not working */
    Code78HumiditySensorError = 0x78,    /*!< Humidity sensor not working */
        
    Code81NegativeQcTestFailed= 0x81,
    Code88NotEnoughCredits    = 0x88,
        
    CodeA1InvalidLicenseKey   = 0xA1,
    CodeA2LicenseKeyInUse     = 0xA2,
    CodeA3LicenseKeyExpired   = 0xa3,
}
