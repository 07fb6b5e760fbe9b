using System;
using System.Globalization;
using Xamarin.Forms;

namespace BrivaVan.Converter
{
    /// <summary>
    /// A hex colour string (e.g. a theme colour or DutyPageGridItem.GridItemColour) as a Color; no
    /// text gives Color.Default.
    /// </summary>
    public class StringToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return string.IsNullOrEmpty(value as string) ? Color.Default : Color.FromHex((string)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
