using System.Globalization;
using System.Windows.Data;

namespace Meldedex.App.WPF.Converters
{
    /// <summary>
    /// Shows a number as text, and reads typed text back as a number (null when it is not one).
    /// </summary>
    public class NumberToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return System.Convert.ToString(value, culture) ?? string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return double.TryParse(value as string, NumberStyles.Float, culture, out var number) ? number : null;
        }
    }
}
