/*
 * Turns a raw device status number into a display code and a localised message. GetErrorInfo
 * reshapes the low byte into an "E-" code by moving its high nibble up one hex place. It then
 * casts the same integer to ErrorCode and asks GetDisplayError for the text. GetDisplayError maps
 * enum members to resource keys through I18N; members with no text of their own fall through to a
 * generic unknown-error string that carries the code. No state is kept, so calls can come in any
 * order.
 */
using Meldedex.Common.Resources.Languages;

namespace Meldedex.Common.Constants
{
    public static class ErrorCodeService
    {
        /// <summary>
        /// Accepts any int and does not check that it names a defined ErrorCode member, so an
        /// undefined value still gets a code and takes the default branch for its message.
        /// </summary>
        public static ErrorCodeInfo GetErrorInfo(int errorCode)
        {
            // Spreads the two nibbles of the low byte apart: the high nibble moves up four bits,
            // leaving a zero digit between them. For 0x81, 0x80 << 4 is 0x800, and OR 0x1 gives
            // 0x801, shown as E-801; 0x21 becomes E-201. Bits above the low byte are masked off,
            // and the format has no padding, so 0x0C prints as E-C.
            var shortCode = ((errorCode & 0xF0) << 4) | (errorCode & 0x0F);

            // The message is looked up from the full, unmasked integer rather than from the short
            // code.
            var description = GetDisplayError((ErrorCode)errorCode);
            return new ErrorCodeInfo()
            {
                ErrorCode = $"E-{shortCode:X}",
                ErrorMessage = description
            };
        }

        /// <summary>
        /// Each branch either returns a localised string directly or breaks. Every break, including
        /// the default for undefined values, reaches the shared unknown-error return at the end.
        /// </summary>
        private static string GetDisplayError(ErrorCode errorCode)
        {
            switch (errorCode)
            {
                // Progress and success codes such as Ok, Ready and BeginBreath have no message of
                // their own and break out to the unknown-error text.
                case ErrorCode.Code00Ok:
                    break;
                case ErrorCode.Code01BeginningFlush:
                    break;
                case ErrorCode.Code02Ready:
                    break;
                case ErrorCode.Code03BeginBreath:
                    break;
                case ErrorCode.Code04StopBreath:
                    break;
                case ErrorCode.Code05Calculating:
                    break;
                case ErrorCode.Code06CalculateFailed:
                    return I18N.LocalString("ErrorCalculatingFeno");
                case ErrorCode.Code07CalculateSuccess:
                    break;
                // All five system-error codes share one message.
                case ErrorCode.Code08SystemError:
                case ErrorCode.Code09SystemError:
                case ErrorCode.Code0ASystemError:
                case ErrorCode.Code0BSystemError:
                case ErrorCode.Code0ESystemError:
                    return I18N.LocalString("SystemError");
                case ErrorCode.Code0CDeviceExpiryLessThan60:
                    return I18N.LocalString("DeviceNearEndOfLife");
                case ErrorCode.Code0DDeviceExpired:
                    return I18N.LocalString("DeviceUnder0Days");
                case ErrorCode.Code11SampleFlowOutOfTolerance:
                    return I18N.LocalString("SampleFlowOutOfTolerance");
                case ErrorCode.Code20SensorsGood:
                    break;
                case ErrorCode.Code21TempHigh:
                    return I18N.LocalString("TempTooHighToTest");
                case ErrorCode.Code22TempLow:
                    return I18N.LocalString("TempTooLowToTest");
                case ErrorCode.Code23HumidityHigh:
                    return I18N.LocalString("HumidityTooHighToTest");
                case ErrorCode.Code24HumidityLow:
                    return I18N.LocalString("HumidityTooLowToTest");
                case ErrorCode.Code25PressureLow:
                    return I18N.LocalString("PressureTooLowToTest");
                case ErrorCode.Code26PressureHigh:
                    return I18N.LocalString("PressureTooHighToTest");
                case ErrorCode.Code27HumidityNearLow:
                    return I18N.LocalString("HumidityNearLow");
                case ErrorCode.Code30BreathFlow:
                    break;
                case ErrorCode.Code31BreathFlowMax:
                    return I18N.LocalString("BreathAboveMax");
                case ErrorCode.Code32BreathFlowMin:
                    return I18N.LocalString("BreathBelowMin");
                case ErrorCode.Code33BreathFlowHigh:
                    return I18N.LocalString("BreathTooHigh");
                case ErrorCode.Code34BreathFlowLow:
                    return I18N.LocalString("BreathTooLow");
                case ErrorCode.Code35BreathFlowUnstable:
                    return I18N.LocalString("BreathOutOfRange");
                case ErrorCode.Code36BreathFlowTooLong:
                    return I18N.LocalString("BreathTooLong");
                case ErrorCode.Code37BreathFlowUnexpected:
                    return I18N.LocalString("UnexpectedBreathFlow");
                case ErrorCode.Code40BatteryVoltageTooHigh:
                    return I18N.LocalString("BatteryVoltageHigh");
                case ErrorCode.Code41BatteryVoltageTooLow:
                    return I18N.LocalString("BatteryVoltageLow");
                // Low charge and under-20-percent charge share one warning text, while the
                // above-20-percent code breaks to the fallback.
                case ErrorCode.Code42BatteryChargeLow:
                case ErrorCode.Code44BatteryChargeLessThan20:
                    return I18N.LocalString("BatteryIsLowWarning");
                case ErrorCode.Code43BatteryChargeGreaterThan20:
                    break;
                case ErrorCode.Code45BatteryChargeLessThan5Critical:
                    return I18N.LocalString("BatteryLevelCritical");
                case ErrorCode.Code50NoDeviceConnected:
                    return I18N.LocalString("DeviceNotConnected");
                case ErrorCode.Code51BluetoothError:
                    return I18N.LocalString("PleaseTurnBluetoothOn");
                // The handshake code and the flash-memory codes, 0x52 and 0x60 to 0x63, also break
                // to the fallback text.
                case ErrorCode.Code52IncompleteAppHandshake:
                    break;
                case ErrorCode.Code60CannotReachSpiFlash:
                    break;
                case ErrorCode.Code61SpiFlashError:
                    break;
                case ErrorCode.Code62FlashChecksumFailed:
                    break;
                case ErrorCode.Code63MemoryFull:
                    break;
                case ErrorCode.Code70NoSensorMissing:
                case ErrorCode.Code71NoSensorCommFailed:
                case ErrorCode.Code74NoSensorError:
                    return I18N.LocalString("NOSensorMissingOrInvalid");
                // Code72 and Code73 have no explicit values, so they take 0x72 and 0x73 by
                // following 0x71. The expiring message is always formatted with the fixed number
                // 60 rather than with a value from the device.
                case ErrorCode.Code72NoSensorExpiring:
                    return I18N.FormattedString("SensorExpiresInXDays", 60);
                case ErrorCode.Code73NoSensorExpired:
                    return I18N.LocalString("SensorExpired");
                case ErrorCode.Code75BreathSensorError:
                    return I18N.LocalString("BreathSensorError");
                case ErrorCode.Code76NSampleFlowSensorError:
                    return I18N.LocalString("SampleFlowSensorError");
                case ErrorCode.Code77PressureSensorError:
                    return I18N.LocalString("PressureSensorError");
                case ErrorCode.Code78HumiditySensorError:
                    return I18N.LocalString("HumiditySensorError");
                case ErrorCode.Code81NegativeQcTestFailed:
                    return I18N.LocalString("NegativeQCTestError");
                case ErrorCode.Code88NotEnoughCredits:
                    return I18N.LocalString("InsufficientCredits");
                case ErrorCode.CodeA1InvalidLicenseKey:
                    return I18N.LocalString("KeyInvalid");
                case ErrorCode.CodeA2LicenseKeyInUse:
                    return I18N.LocalString("KeyUsed");
                case ErrorCode.CodeA3LicenseKeyExpired:
                    return I18N.LocalString("KeyExpired");
                default:
                    break;
            }
            // The fallback passes the enum value itself as the format argument, so the
            // unknown-error text carries that code.
            return I18N.FormattedString("UnknownErrorX",errorCode);
        }
    }
}
