/*
 * Builds the credits status tile. It uses the device's credit count, or, when the count is -1, the
 * days left on a time-based license, and chooses a red, yellow or green image plus localised
 * texts. The tile is hidden when no usable data is given, and its more-info action opens the
 * licensing tab of the About window as a modal dialog.
 */
using System.Windows;
using Meldedex.App.WPF.Views;
using Meldedex.Common.Resources.Languages;
using Meldedex.Sdk;
using Microsoft.Win32;

namespace Meldedex.App.WPF.ViewModels;

public class CreditsViewModel : StatusViewModel
{
    #region Properties

    /// <summary>
    /// These are inclusive upper bounds: 0 days or fewer is red and up to 30 days is yellow; up to
    /// 15 credits is red and up to 49 is yellow; anything above is green.
    /// </summary>
    private const int LicenseExpired = 0;
    private const int LicenseWarning30Days = 30;

    private const int CreditsLowError = 15;
    private const int CreditsLowWarning = 49;

    private const string RedCreditsImagePath   = "../Resources/Images/DeviceInfo/credits_red.png";
    private const string YellowCreditsImagePath = "../Resources/Images/DeviceInfo/credits_yellow.png";
    private const string GreenCreditsImagePath = "../Resources/Images/DeviceInfo/credits_green.png";

    #endregion

    #region Construction

    public CreditsViewModel(int? credits, int? licenseDaysRemaining)
    {
        SetCreditsModel(credits, licenseDaysRemaining);
    }

    #endregion

    #region Overrides

    protected override bool CanExecuteViewMore()
    {
        return true;
    }

    protected override void ViewMore()
    {
        var window = new AboutWindow
        {
            Owner = Application.Current.MainWindow
        };
        window.TabControl.SelectedItem = window.LicensingTab;

        window.ShowDialog();
    }

    #endregion

    private void SetCreditsModel(int? credits, int? licenseDaysRemaining)
    {
        // && binds tighter than ||, so the tile is hidden when credits are null, or when credits
        // are -1 and no license days are given. In both cases the image is still set to red.
        if (credits == null || credits == -1 && licenseDaysRemaining == null)
        {
            StatusBarButtonVisibility = Visibility.Collapsed;
            MoreInfoButtonEnabled = false;
            ImagePath = RedCreditsImagePath;
            return;
        }

        StatusBarButtonVisibility = Visibility.Visible;

        // Credits are not present if the license is time-based
        if (credits == -1)
        {
            // Above 30 days the value is shown in whole months using integer division: 95 days
            // gives 95 / 30 = 3 months. Exactly 30 days is still shown as 30 days.
            if (licenseDaysRemaining > LicenseWarning30Days)
            {
                Value = $"{licenseDaysRemaining / LicenseWarning30Days }";
                ValueDescription = I18N.LocalString("MonthsLeft");
            }
            else
            {
                Value = $"{licenseDaysRemaining}";
                ValueDescription = I18N.LocalString("DaysLeft");
            }

            // The day count cannot be null here, because that case returned above, so the patterns
            // compare the actual number of days.
            switch (licenseDaysRemaining)
            {
                case <= LicenseExpired: // Expired
                    ImagePath = RedCreditsImagePath;
                    Description = I18N.LocalString("LicenseExpired");
                    break;
                case <= LicenseWarning30Days: // > 0
                    ImagePath = YellowCreditsImagePath;
                    Description = I18N.FormattedString("LicenseGoodForXDays", licenseDaysRemaining);
                    break;
                default: // > 30
                    ImagePath = GreenCreditsImagePath;
                    Description = I18N.FormattedString("LicenseGoodForXDays", licenseDaysRemaining);
                    break;
            }
        }
        else
        {
            Value = I18N.FormattedString("CreditsLeftX", credits);

            // For example, 15 credits is red, 16 to 49 is yellow with the low-credits text, and 50
            // or more is green. A count of 0, or any negative value other than -1, also falls into
            // red.
            switch (credits)
            {
                case <= CreditsLowError:
                    ImagePath = RedCreditsImagePath;
                    Description = I18N.FormattedString("TotalCreditsAvailableLow", credits);
                    break;
                case <= CreditsLowWarning:
                    ImagePath = YellowCreditsImagePath;
                    Description = I18N.FormattedString("TotalCreditsAvailableLow", credits);
                    break;
                default:
                    ImagePath= GreenCreditsImagePath;
                    Description = I18N.FormattedString("TotalCreditsAvailable", credits);
                    break;
            }
        }
    }
}
