/*
 * Turns a test result into a bitmap image for display. Convert picks one of three icon paths
 * through GetImagePathFromValue and loads that path as a bitmap from a relative URI.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using Meldedex.Common.Enums;

namespace Meldedex.App.WPF.Converters
{
    /// <summary>
    /// Converter to convert the test result to an image source
    /// </summary>
    public class TestResultToImageConverter : IValueConverter
    {
        private const string DeviceInfoImagesBaseFolder = "../Resources/Images/DeviceInfo/";

        private const string QualityControlImagePath = "../Resources/Images/DeviceInfo/QualityControl.png";

        private const string RedQualityControlImagePath = "../Resources/Images/DeviceInfo/quality_control_red.png";

        private const string GreenQualityControlImagePath = "../Resources/Images/DeviceInfo/quality_control_green.png";

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Anything that is not a TestResult, null included, yields null, so no image is
            // produced.
            if (!(value is TestResult result))
                return null;

            return new BitmapImage(new Uri(GetImagePathFromValue(result), UriKind.Relative));
        }

        /// <summary>
        /// Get the image path from the test result
        /// </summary>
        /// <param name="value">The test result.</param>
        /// <returns>The image path.</returns>
        private static string GetImagePathFromValue(TestResult value)
        {
            // Only Fail (red) and Pass (green) get coloured icons. Every other TestResult value
            // falls back to the plain icon.
            return value switch
            {
                TestResult.Fail => RedQualityControlImagePath,
                TestResult.Pass => GreenQualityControlImagePath,
                _ => QualityControlImagePath
            };
        }

        /// <summary>
        /// A bitmap cannot be mapped back to a result, so this converter is for one-way bindings
        /// only.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
