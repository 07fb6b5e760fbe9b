using System;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace BrivaVan.Converter
{
    /// <summary>
    /// An address kept on one line with commas (e.g. WorkSummary.Address) as text with one part a
    /// line; blank parts are left out.
    /// </summary>
    public class AddressToTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var parts = (value as string ?? string.Empty).Split(',').Select(part => part.Trim()).Where(part => part.Length > 0);
            return string.Join(Environment.NewLine, parts);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
