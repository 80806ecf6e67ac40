/*
 * Maps a quality-control status to the relative path of a status icon for use in a WPF binding.
 * The conversion only works one way.
 */
using Meldedex.Common.Enums;
using System;
using System.Globalization;
using System.Windows.Data;

namespace Meldedex.App.WPF.Converters
{
    public class QCStatusToImageSourceConverter : IValueConverter
    {
        private const string ImagesBasePath = "../Resources/Images/DeviceInfo/";
        private const string QualityControlImagePath = "../Resources/Images/DeviceInfo/QualityControl.png";
        private const string RedQualityControlImagePath = "../Resources/Images/DeviceInfo/quality_control_red.png";
        private const string YellowQualityControlImagePath = "../Resources/Images/DeviceInfo/quality_control_yellow.png";
        private const string GreenQualityControlImagePath = "../Resources/Images/DeviceInfo/quality_control_green.png";

        /// <summary>
        /// The result is a path string rather than an image object.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null status falls back to the plain quality-control icon instead of a coloured
            // one.
            if (value == null)
                return QualityControlImagePath;

            QCStatus status = (QCStatus)value;
            // Valid maps to green, Expired to yellow and Failed to red. Disabled and any other
            // value share the plain icon.
            switch (status)
            {
                case QCStatus.Valid:
                    return GreenQualityControlImagePath;
                case QCStatus.Expired:
                    return YellowQualityControlImagePath;
                case QCStatus.Failed:
                    return RedQualityControlImagePath;
                case QCStatus.Disabled:
                default:
                    return QualityControlImagePath;
            }
        }

        /// <summary>
        /// Throws because an icon cannot be turned back into a status, so this converter is for
        /// one-way bindings only.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
