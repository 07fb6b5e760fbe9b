using System;
using System.Globalization;
using Xamarin.Forms;

namespace BrivaVan.Converter
{
    /// <summary>
    /// A count badge (e.g. a tile's open incidents) shows only for a count above zero; a null
    /// count hides it.
    /// </summary>
    public class BadgeVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is int count && count > 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
