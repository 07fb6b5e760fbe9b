using System;
using System.Globalization;
using BrivaVan.Settings;
using Xamarin.Forms;

namespace BrivaVan.Converter
{
    /// <summary>
    /// Icon of a visited state (bool?, e.g. TourLocation.Visited): a tick when visited, a cross
    /// when not, nothing before it is saved.
    /// </summary>
    public class StateToTickCrossIconConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return string.Empty;
            }
            return (bool)value ? Constants.CHECKMARK_ICON : Constants.CLOSE_ICON;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
