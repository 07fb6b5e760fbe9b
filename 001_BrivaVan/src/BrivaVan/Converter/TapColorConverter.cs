/*
 * Colours a tapped item's background: true gives the theme's Main colour, false gives
 * Color.Transparent, so nothing is painted over the item.
 */
using System;
using System.Globalization;
using BrivaVan.Interfaces;
using Xamarin.Forms;

namespace BrivaVan.Converter
{
    /// <summary>
    /// Background of a tapped (selected) item: the theme's Main colour while true, otherwise
    /// transparent.
    /// </summary>
    public class TapColorConverter : IValueConverter
    {
        private readonly IConfigurationManager _configurationManager;

        public TapColorConverter(IConfigurationManager configurationManager)
        {
            _configurationManager = configurationManager;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only the true branch reads the configuration; the value must be a boxed bool, and a
            // null fails the cast.
            return (bool)value ? Color.FromHex(_configurationManager.Config.ThemeColours.Main) : Color.Transparent;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
