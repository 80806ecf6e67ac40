using System.Globalization;
using System.Windows.Data;

namespace Meldedex.App.WPF.Converters
{
    /// <summary>
    /// Shows a number with the format given as parameter, one decimal by default.
    /// </summary>
    public class FormattingNumberConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is IFormattable number ? number.ToString(parameter as string ?? "0.0", culture) : string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
