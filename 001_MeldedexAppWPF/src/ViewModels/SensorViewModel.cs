/*
 * Turns the NO sensor's remaining days and the device's validity flag into the header tile. With a
 * day count, the days are shown as Value, the more-info button is enabled, and the image and
 * Description follow thresholds. Zero or fewer days is expired and red, up to 60 days is yellow,
 * and above that is green with the status button hidden.
 */
using System.Windows;
using Meldedex.Common.Resources.Languages;

namespace Meldedex.App.WPF.ViewModels;

/// <summary>
/// DeviceInfo View Model for the NO sensor of the Meldedex Device
/// </summary>
public class SensorViewModel : StatusViewModel
{
    #region Constants

    private const int SensorExpired = 0;
    /// <summary>
    /// The bounds are inclusive: 60 days is still yellow, and 61 falls to the green default.
    /// </summary>
    private const int SensorWarning60Days = 60;
    private const string RedSensorImagePath = "../Resources/Images/DeviceInfo/sensor_red.png";
    private const string YellowSensorImagePath = "../Resources/Images/DeviceInfo/sensor_yellow.png";
    private const string GreenSensorImagePath = "../Resources/Images/DeviceInfo/sensor_green.png";

    #endregion Constants

    #region Constructors

    public SensorViewModel(int? daysRemaining, bool noSensorStatusValid)
    {
        SetSensorModel(daysRemaining, noSensorStatusValid);
    }

    #endregion Constructors

    #region Public Methods

    /// <summary>
    /// Null days means no device data: the red image is shown but the status button is hidden. A
    /// NO sensor the device reports as missing or invalid is red whatever its days.
    /// </summary>
    private void SetSensorModel(int? daysRemaining, bool noSensorStatusValid)
    {
        if (daysRemaining is null)
        {
            StatusBarButtonVisibility = Visibility.Collapsed;
            ImagePath = RedSensorImagePath;
            MoreInfoButtonEnabled = false;
            return;
        }

        // Set before the switch so that every non-null case shows the days, including a sensor
        // flagged invalid.
        Value = $"{daysRemaining}";
        ValueDescription = I18N.LocalString("DaysLeft");
        MoreInfoButtonEnabled = true;

        switch (daysRemaining)
        {
            // This guard tests only the flag, so it wins over every days-based case below.
            case var _ when !noSensorStatusValid:
                StatusBarButtonVisibility = Visibility.Visible;
                ImagePath = RedSensorImagePath;
                Description = I18N.LocalString("NOSensorMissingOrInvalid");
                break;

            // For example, -3 or 0 days lands here.
            case var value when value <= SensorExpired:
                StatusBarButtonVisibility = Visibility.Visible;
                ImagePath = RedSensorImagePath;
                Description = I18N.LocalString("SensorExpired");
                break;

            // For example, 45 days gives a yellow tile with the localized under-X-days text filled
            // with 45.
            case var value when value <= SensorWarning60Days:
                StatusBarButtonVisibility = Visibility.Visible;
                ImagePath = YellowSensorImagePath;
                Description = I18N.FormattedString("SensorUnderXDays", daysRemaining);
                break;

            // Green hides the status button but still sets the same under-X-days Description, e.g.
            // for 200 days.
            default:
                StatusBarButtonVisibility = Visibility.Collapsed;
                ImagePath = GreenSensorImagePath;
                Description = I18N.FormattedString("SensorUnderXDays", daysRemaining);
                break;
        }
    }

    #endregion Public Methods
}
