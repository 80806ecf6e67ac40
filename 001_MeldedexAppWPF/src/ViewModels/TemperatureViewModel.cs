/*
 * Turns a temperature reading in Celsius into the display text, icon and description of a status
 * tile. The reading is compared with fixed Celsius bounds, and the unit setting only changes how
 * the value and the safe range are printed. Callers can call SetTemperatureViewModel again with a
 * new reading to refresh the same tile.
 */
using Meldedex.App.WPF.Properties;
using Meldedex.Common.Resources.Languages;
using System.Windows;

namespace Meldedex.App.WPF.ViewModels;

public class TemperatureViewModel : StatusViewModel
{
    // Constants for temperature

    private const float TemperatureLowError = 14.6f;
    /// <summary>
    /// The bounds are inclusive. A reading of exactly 14.6 is not below the low error bound, so it
    /// falls to the low warning (yellow), and exactly 18 or 32 counts as good.
    /// </summary>
    private const float TemperatureHighError = 35.4f;
    private const float TemperatureLowWarning = 18;
    private const float TemperatureHighWarning = 32;

    // Constants for images
    private const string RedTemperatureImagePath = "../Resources/Images/DeviceInfo/temperature_red.png";
    private const string YellowTemperatureImagePath = "../Resources/Images/DeviceInfo/temperature_yellow.png";
    private const string GreenTemperatureImagePath = "../Resources/Images/DeviceInfo/temperature_green.png";

    public TemperatureViewModel(float? temperature)
    {
        SetTemperatureViewModel(temperature);
    }

    public void SetTemperatureViewModel(float? temperature)
    {
        // Sets the status bar button visibility depending of the temperature value is not null
        if (temperature == null)
        {
            // Without a reading only the button, the image and the enable flag change. Value and
            // Description keep whatever an earlier call set.
            StatusBarButtonVisibility = Visibility.Collapsed;
            MoreInfoButtonEnabled = false;
            ImagePath = RedTemperatureImagePath;
        }
        else
        {
            var tempUnit = Settings.Default.TemperatureUnit;
            // Creates conversion and temperature range strings.
            string temperatureRangeConversion;
            // Any setting other than the exact string FAHRENHEIT falls back to Celsius.
            if (tempUnit == "FAHRENHEIT")
            {
                Value = $"{ToFahrenheit(temperature):F1}{I18N.LocalString("FahrenheitLabel")}";
                // The range shown is always the error bounds rounded to whole degrees: 14.6 and
                // 35.4 °C print as 15-35, or as 58-96 in Fahrenheit (58.28 and 95.72 rounded).
                temperatureRangeConversion = $"{ToFahrenheit(TemperatureLowError):F0}-{ToFahrenheit(TemperatureHighError):F0}{I18N.LocalString("FahrenheitLabel")}";
            }
            else
            {
                Value = $"{temperature:F1}{I18N.LocalString("CelsiusLabel")}";
                temperatureRangeConversion = $"{TemperatureLowError:F0}-{TemperatureHighError:F0}{I18N.LocalString("CelsiusLabel")}";
            }

            // The cases are tested in order, so the error bounds win over the warning bounds. A
            // reading of 10 matches too cold before it can match becoming cold, 16 is only
            // becoming cold, 33 is becoming hot and 25 is good.
            switch (temperature)
            {
                // Temperature is dangerous too cold
                case < TemperatureLowError:
                    StatusBarButtonVisibility = Visibility.Visible;
                    ImagePath = RedTemperatureImagePath;
                    Description = I18N.FormattedString(
                        "TempTooCold",
                        temperatureRangeConversion);
                    break;
                // Temperature is dangerous too hot
                case > TemperatureHighError:
                    StatusBarButtonVisibility = Visibility.Visible;
                    ImagePath = RedTemperatureImagePath;
                    Description = I18N.FormattedString(
                        "TempTooWarm",
                        temperatureRangeConversion);
                    break;
                // Temperature is becoming cold
                case < TemperatureLowWarning:
                    StatusBarButtonVisibility = Visibility.Visible;
                    ImagePath = YellowTemperatureImagePath;
                    Description = I18N.FormattedString(
                        "TempBecomingCold",
                        temperatureRangeConversion);
                    break;
                // Temperature is becoming hot
                case > TemperatureHighWarning:
                    StatusBarButtonVisibility = Visibility.Visible;
                    ImagePath = YellowTemperatureImagePath;
                    Description = I18N.FormattedString(
                        "TempBecomingWarm",
                        temperatureRangeConversion);
                    break;
                // All conditions are good
                default:
                    StatusBarButtonVisibility = Visibility.Collapsed;
                    ImagePath = GreenTemperatureImagePath;
                    Description = I18N.FormattedString(
                        "TempValid",
                        temperatureRangeConversion);
                    break;
            }
        }
    }

    private static float? ToFahrenheit(float? celsiusTemperature)
    {
        // A null reading stays null through the lifted arithmetic. The multiplication runs in
        // float first, so 20 gives 20*9/5+32 = 68 with no integer truncation.
        return celsiusTemperature * 9 / 5 + 32;
    }
}
