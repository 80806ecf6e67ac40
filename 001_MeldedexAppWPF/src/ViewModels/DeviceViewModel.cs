/*
 * Maps the device's remaining days onto the status shown on the device info page: an image colour,
 * whether the status bar button is visible, and a localized description with a value. Unknown days
 * give a red image, with the button hidden and More Info disabled. Zero or fewer days is red, 1 to
 * 60 is yellow, and above 60 is green with the value given in months.
 */
using System.Windows;
using Meldedex.Common.Resources.Languages;

namespace Meldedex.App.WPF.ViewModels;

/// <summary>
/// DeviceInfo View Model for Meldedex Device
/// </summary>
public class DeviceViewModel : StatusViewModel
{
    #region Constants

    private const int DeviceExpired = 0;
    private const int DeviceWarning60Days = 60;
    /// <summary>
    /// Months are whole 30-day blocks by integer division: 75 days shows 2, and 89 days still shows
    /// 2.
    /// </summary>
    private const int ApproximateDaysPerMonth = 30;
    private const string RedDeviceImagePath = "../Resources/Images/DeviceInfo/device_red.png";
    private const string YellowDeviceImagePath = "../Resources/Images/DeviceInfo/device_yellow.png";
    private const string GreenDeviceImagePath = "../Resources/Images/DeviceInfo/device_green_100.png";

    #endregion Constants

    #region Constructors

    public DeviceViewModel(int? daysRemaining, int? creditsRemaining)
    {
        SetDeviceModel(daysRemaining, creditsRemaining);
    }

    #endregion Constructors

    #region Public Methods

    private void SetDeviceModel(int? daysRemaining, int? creditsRemaining)
    {
        // With no days known, Description, Value and ValueDescription are not assigned here.
        if (daysRemaining is null)
        {
            StatusBarButtonVisibility = Visibility.Collapsed;
            ImagePath = RedDeviceImagePath;
            MoreInfoButtonEnabled = false;
        }
        else
        {
            switch (daysRemaining)
            {
                // Negative counts also land here and are shown as they are, for example -3 days
                // left.
                case var value when value <= DeviceExpired:
                    StatusBarButtonVisibility = Visibility.Visible;
                    ImagePath = RedDeviceImagePath;
                    Description = I18N.LocalString("DeviceAtEndOfLife");
                    Value = $"{daysRemaining}";
                    ValueDescription = I18N.LocalString("DaysLeft");
                    break;

                case var value when value > DeviceExpired && value <= DeviceWarning60Days:
                    StatusBarButtonVisibility = Visibility.Visible;
                    ImagePath = YellowDeviceImagePath;
                    Description = I18N.LocalString("DeviceNearEndOfLife");
                    Value = $"{daysRemaining}";
                    ValueDescription = I18N.LocalString("DaysLeft");
                    break;

                default:
                    StatusBarButtonVisibility = Visibility.Collapsed;
                    ImagePath = GreenDeviceImagePath;
                    Description = I18N.FormattedString("DeviceDaysRemaining", daysRemaining);
                    Value = $"{daysRemaining / ApproximateDaysPerMonth}";
                    ValueDescription = I18N.LocalString("MonthsLeft");
                    break;
            }
        }
    }

    #endregion Public Methods
}
