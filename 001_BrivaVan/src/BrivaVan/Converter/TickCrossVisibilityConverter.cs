using System;
using System.Globalization;
using Xamarin.Forms;

namespace BrivaVan.Converter
{
    /// <summary>
    /// The tick or cross of a visited state (bool?) shows once the state is saved (not null).
    /// </summary>
    public class TickCrossVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value != null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
