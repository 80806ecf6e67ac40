using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Meldedex.App.WPF.Converters
{
    /// <summary>
    /// Converter to set the right margin of a panel from a size
    /// </summary>
    public class PanelMarginConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only a double becomes a margin, and only on the right edge: 40.0 gives Thickness(0,
            // 0, 40, 0). Any other value falls through.
            if (value is double size)
            {
                return new Thickness(0, 0, size, 0); // Add margin to the right
            }
            return 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
