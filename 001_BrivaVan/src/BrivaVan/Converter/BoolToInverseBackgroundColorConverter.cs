/*
 * Turns a bool into a theme Color with the two colours swapped against
 * BoolToBackgroundColorConverter, so the same flag gives each converter the other's colour.
 */
using System;
using System.Globalization;
using BrivaVan.Interfaces;
using Xamarin.Forms;

namespace BrivaVan.Converter
{
    /// <summary>
    /// The reverse of BoolToBackgroundColorConverter: true gives the theme's Background colour,
    /// false its Main colour.
    /// </summary>
    public class BoolToInverseBackgroundColorConverter : IValueConverter
    {
        private readonly IConfigurationManager _configurationManager;

        public BoolToInverseBackgroundColorConverter(IConfigurationManager configurationManager)
        {
            _configurationManager = configurationManager;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var theme = _configurationManager.Config.ThemeColours;
            // The value must be a boxed bool, as a null fails the cast; the hex strings come from
            // Config.ThemeColours at the moment of the call.
            return Color.FromHex((bool)value ? theme.Background : theme.Main);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
