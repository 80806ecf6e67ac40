using System.Globalization;
using System.Windows.Data;
using Meldedex.Common.Enums;

namespace Meldedex.App.WPF.Converters
{
    /// <summary>
    /// Shows the text of a QC status, and nothing for a valid one, so only a lapsed status is
    /// pointed out.
    /// </summary>
    public class ValidateExpiredConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is QCStatus status and not QCStatus.Valid ? status.ToResourceString() : string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
