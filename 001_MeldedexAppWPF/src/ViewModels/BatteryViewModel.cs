/*
 * Maps a battery percentage and a charging flag onto the inherited status properties: an icon
 * path, a rounded percentage label and a localized description. The constructor and later updates
 * share SetBatteryModel. Levels fall into five bands: above 75, above 50, above 20, from 6 up to
 * 20, and below 6. When charging, the code picks charge icons and charging wording for the two low
 * bands.
 */
using System;
using System.Windows;
using Meldedex.Common.Resources.Languages;

namespace Meldedex.App.WPF.ViewModels
{
    public class BatteryViewModel : StatusViewModel
    {
        /// <summary>
        /// Band limits for the switches below. Each level is tested from the highest band down.
        /// </summary>
        private const float BatteryCritical6 = 6.0f;
        private const float BatteryWarning20 = 20.0f;
        private const float BatteryOk50 = 50.0f;
        private const float BatteryOk75 = 75.0f;
        private const string RedBatteryChargeImagePath = "../Resources/Images/DeviceInfo/battery_charge_red_10.png";
        private const string YellowBatteryChargeImagePath = "../Resources/Images/DeviceInfo/battery_charge_yellow_20.png";
        private const string GreenBatteryCharge100ImagePath = "../Resources/Images/DeviceInfo/battery_charge_green_100.png";
        private const string GreenBatteryCharge75ImagePath = "../Resources/Images/DeviceInfo/battery_charge_green_75.png";
        private const string GreenBatteryCharge50ImagePath = "../Resources/Images/DeviceInfo/battery_charge_green_50.png";
        private const string RedBatteryImagePath = "../Resources/Images/DeviceInfo/battery_red.png";
        private const string YellowBatteryImagePath = "../Resources/Images/DeviceInfo/battery_yellow.png";
        private const string GreenBattery100ImagePath = "../Resources/Images/DeviceInfo/battery_green_100.png";
        private const string GreenBattery75ImagePath = "../Resources/Images/DeviceInfo/battery_green_75.png";
        private const string GreenBattery50ImagePath = "../Resources/Images/DeviceInfo/battery_green_50.png";

        public BatteryViewModel(float? batteryLevel, bool? isCharging)
        {
            SetBatteryModel(batteryLevel, isCharging);
        }

        public void SetBatteryModel(float? batteryLevel, bool? isCharging)
        {
            // Without a level the button is hidden and more info is disabled. Value and
            // Description are not touched here.
            if (batteryLevel == null)
            {
                StatusBarButtonVisibility = Visibility.Hidden;
                MoreInfoButtonEnabled = false;
                ImagePath = RedBatteryChargeImagePath;
                return;
            }

            StatusBarButtonVisibility = Visibility.Visible;
            // Rounds to a whole number, e.g. 47.6 gives "48%". Math.Round uses banker's rounding
            // by default, so 42.5 gives "42%".
            Value = $"{Math.Round((double)batteryLevel, 0)}%";

            // A null charging flag is treated as not charging.
            if (isCharging == true)
            {
                switch (batteryLevel)
                {
                    // The first matching case wins, so order matters. At 60 the level fails "> 75"
                    // and matches "> 50", which picks the 75 icon.
                    case > BatteryOk75:
                        ImagePath = GreenBatteryCharge100ImagePath;
                        Description = I18N.LocalString("BatteryOk");
                        break;
                    case > BatteryOk50:
                        ImagePath = GreenBatteryCharge75ImagePath;
                        Description = I18N.LocalString("BatteryOk");
                        break;
                    case > BatteryWarning20:
                        ImagePath = GreenBatteryCharge50ImagePath;
                        Description = I18N.LocalString("BatteryOk");
                        break;
                    // Exactly 20 lands in this band, since the case above excludes 20, and exactly
                    // 6 is included.
                    case >= BatteryCritical6:
                        ImagePath = YellowBatteryChargeImagePath;
                        Description = I18N.LocalString("BatteryIsLowNowCharging");
                        break;
                    // Covers levels below 6, including negative values.
                    default:
                        ImagePath = RedBatteryChargeImagePath;
                        Description = I18N.LocalString("BatteryIsCriticalCharging");
                        break;
                }
            }
            else
            {
                // Same bands, using the non-charging icons and the warning wording for the two low
                // bands.
                switch (batteryLevel)
                {
                    case > BatteryOk75:
                        ImagePath = GreenBattery100ImagePath;
                        Description = I18N.LocalString("BatteryOk");
                        break;
                    case > BatteryOk50:
                        ImagePath = GreenBattery75ImagePath;
                        Description = I18N.LocalString("BatteryOk");
                        break;
                    case > BatteryWarning20:
                        ImagePath = GreenBattery50ImagePath;
                        Description = I18N.LocalString("BatteryOk");
                        break;
                    case >= BatteryCritical6:
                        ImagePath = YellowBatteryImagePath;
                        Description = I18N.LocalString("BatteryIsLowWarning");
                        break;
                    default:
                        ImagePath = RedBatteryImagePath;
                        Description = I18N.LocalString("BatteryIsCriticallyLowWarning");
                        break;
                }
            }
        }
    }
}
