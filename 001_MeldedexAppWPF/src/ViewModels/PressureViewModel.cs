/*
 * Turns a nullable pressure reading into a status display: a value with its unit, an image path
 * and a localized description, all stored in properties inherited from StatusViewModel. Both the
 * constructor and later callers go through SetPressureModel. SetPressureModel converts the reading
 * with GetPressureInSettingsUnit according to the PressureUnit setting, then sorts the raw reading
 * into a band using four fixed thresholds. The thresholds are checked against the unconverted
 * reading, so changing the unit setting changes only the text shown, never the band chosen.
 */
using System;
using System.Windows;
using Meldedex.Common.Resources.Languages;

namespace Meldedex.App.WPF.ViewModels
{
    public class PressureViewModel : StatusViewModel
    {
        /// <summary>
        /// These limits are in the raw unit that the "SI" setting shows unchanged. Bands: below 76
        /// is red, 76 up to but not including 78 is yellow, 78 through 108 is green, above 108 up
        /// to and including 110 is yellow, and above 110 is red; for example, 108 is green and 110
        /// is yellow.
        /// </summary>
        private const float PressureLowError = 76;
        private const float PressureLowWarning = 78;
        private const float PressureHighWarning = 108;
        private const float PressureHighError = 110;


        private const string RedPressureImagePath = "../Resources/Images/DeviceInfo/pressure_red.png";
        private const string YellowPressureImagePath = "../Resources/Images/DeviceInfo/pressure_yellow.png";
        private const string GreenPressureImagePath = "../Resources/Images/DeviceInfo/pressure_green.png";

        public PressureViewModel(float? pressure)
        {
            SetPressureModel(pressure);
        }

        /// <summary>
        /// Sets the displayed value, image and description according to the received pressure.
        /// </summary>
        /// <param name="pressure">The pressure of the device, or null if unknown</param>
        public void SetPressureModel(float? pressure)
        {
            // An unknown reading changes only the visibility, the button and the image, so Value
            // and Description keep whatever an earlier call set.
            if (!pressure.HasValue)
            {
                StatusBarButtonVisibility = Visibility.Hidden;
                MoreInfoButtonEnabled = false;
                ImagePath = RedPressureImagePath;
                return;
            }

            //set the value and unit to display based on the selected setting
            var value = $"{Math.Round(GetPressureInSettingsUnit(pressure), 1)}";
            // The unit stays empty when the setting matches none of the cases, and the conversion
            // then returns 0, so Value becomes "0 " with a trailing space.
            var unit = "";

            switch (Properties.Settings.Default.PressureUnit)
            {
                case "METRIC":          //mmHg
                    unit = I18N.LocalString("Pressure_mmHg");
                    break;
                case "SI":  //kPa
                    unit = I18N.LocalString("Pressure_kPa");
                    break;
                case "SIH":   //hPa
                    unit = I18N.LocalString("Pressure_hPa");
                    break;
            }
            Value = value + " " + unit;

            // Every description gets the same red-limit range, converted and rounded to whole
            // numbers: "570-825" under METRIC (76 and 110 times 7.5) or "760-1100" under SIH.
            var errorValue = $"{Math.Round(GetPressureInSettingsUnit(PressureLowError))}-{Math.Round(GetPressureInSettingsUnit(PressureHighError))} {unit}";

            // pressure is known to be non-null here, so each comparison below acts on the actual
            // reading.
            if (pressure is < PressureLowError)
            {
                StatusBarButtonVisibility = Visibility.Visible;
                ImagePath = RedPressureImagePath;
                Description = I18N.FormattedString("PressureTooLow", errorValue);
            }
            else if (pressure < PressureLowWarning)
            {
                StatusBarButtonVisibility = Visibility.Visible;
                ImagePath = YellowPressureImagePath;
                Description = I18N.FormattedString("PressureNearLow", errorValue);
            }
            else if (pressure > PressureHighError)
            {
                StatusBarButtonVisibility = Visibility.Visible;
                ImagePath = RedPressureImagePath;
                Description = I18N.FormattedString("PressureTooHigh", errorValue);
            }
            else if (pressure > PressureHighWarning)
            {
                StatusBarButtonVisibility = Visibility.Visible;
                ImagePath = YellowPressureImagePath;
                Description = I18N.FormattedString("PressureNearHigh", errorValue);
            }
            else
            {
                StatusBarButtonVisibility = Visibility.Hidden;
                ImagePath = GreenPressureImagePath;
                Description = I18N.FormattedString("PressureInRange", errorValue);
            }
        }

        /// <summary>
        /// Returns the pressure value as per setting
        /// </summary>
        /// <param name="pressure">Pressure of single Flo device</param>
        /// <returns>Returns the pressure value based on the settings selected by user in screen settings</returns>
        public static float GetPressureInSettingsUnit(float? pressure)
        {
            switch (Properties.Settings.Default.PressureUnit)
            {
                //unit: mmHg
                case "METRIC":
                    // Multiplying a null float? gives null, which ?? turns into 0; a reading of
                    // 100 gives 750.
                    return pressure * 7.5f ?? 0;

                //unit: kPa
                case "SI":
                    return pressure ?? 0;

                //unit: hPa
                case "SIH":
                    return pressure * 10 ?? 0;
            }
            // A setting outside the three known values yields 0 for any reading, including
            // thresholds used in the range text.
            return 0;
        }
    }
}
