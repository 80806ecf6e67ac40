/*
 * Turns a humidity reading into the device info status: a rounded percentage, a red, yellow or
 * green image, button visibility, and a localized description naming the 20-90% range. Below 20 or
 * above 90 is red. From 20 up to under 25, and from above 85 up to 90, is yellow. From 25 to 85
 * inclusive is green, with the button hidden. A null reading shows red, with the button hidden and
 * More Info disabled.
 */
using Meldedex.Common.Resources.Languages;
using System;
using System.Windows;

namespace Meldedex.App.WPF.ViewModels;

/// <summary>
/// DeviceInfo View Model for Meldedex Humidity
/// </summary>
public class HumidityViewModel : StatusViewModel
{
    #region Constants

    private const float HumidityLowError = 20f;
    private const float HumidityLowWarning = 25f;
    private const float HumidityHighWarning = 85f;
    private const float HumidityHighError = 90f;
    private const string RedHumidityImagePath = "../Resources/Images/DeviceInfo/humidity_red.png";
    private const string YellowHumidityImagePath = "../Resources/Images/DeviceInfo/humidity_yellow.png";
    private const string GreenHumidityImagePath = "../Resources/Images/DeviceInfo/humidity_green.png";

    #endregion Constants

    #region Constructors

    public HumidityViewModel(float? humidity)
    {
        SetHumidityViewModel(humidity);
    }

    #endregion Constructors

    #region Public Methods

    public void SetHumidityViewModel(float? humidity)
    {
        if (humidity is null)
        {
            StatusBarButtonVisibility = Visibility.Collapsed;
            MoreInfoButtonEnabled = false;
            ImagePath = RedHumidityImagePath;
        }
        else
        {
            // The display uses Math.Round's default round-half-to-even, while the bands compare
            // the unrounded reading. So 19.6 shows as 20% yet falls in the red band, and 46.5
            // shows as 46%.
            Value = $"{Math.Round((float)humidity, 0)}%";

            // Gives the text 20-90%; the warning thresholds 25 and 85 are not part of it.
            var humidityRange = $"{Math.Round(HumidityLowError)}-{Math.Round(HumidityHighError)}%";
            switch (humidity)
            {
                case var value when value < HumidityLowError:
                    StatusBarButtonVisibility = Visibility.Visible;
                    ImagePath = RedHumidityImagePath;
                    Description = I18N.FormattedString("HumidityLow", humidityRange);
                    break;

                case var value when value >= HumidityLowError && value < HumidityLowWarning:
                    StatusBarButtonVisibility = Visibility.Visible;
                    ImagePath = YellowHumidityImagePath;
                    Description = I18N.FormattedString("HumidityLow", humidityRange);
                    break;

                case var value when value > HumidityHighError:
                    StatusBarButtonVisibility = Visibility.Visible;
                    ImagePath = RedHumidityImagePath;
                    Description = I18N.FormattedString("HumidityHigh", humidityRange);
                    break;

                case var value when value > HumidityHighWarning && value <= HumidityHighError:
                    StatusBarButtonVisibility = Visibility.Visible;
                    ImagePath = YellowHumidityImagePath;
                    Description = I18N.FormattedString("HumidityHigh", humidityRange);
                    break;

                default:
                    StatusBarButtonVisibility = Visibility.Collapsed;
                    ImagePath = GreenHumidityImagePath;
                    Description = I18N.FormattedString("HumidityValid", humidityRange);
                    break;
            }
        }
    }

    #endregion Public Methods
}
