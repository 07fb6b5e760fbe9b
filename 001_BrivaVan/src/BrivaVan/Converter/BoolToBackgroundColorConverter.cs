/*
 * Turns a bool into a Color from the current theme, with true giving Main and false giving
 * Background, both taken from the injected configuration manager.
 */
using System;
using System.Globalization;
using BrivaVan.Interfaces;
using Xamarin.Forms;

namespace BrivaVan.Converter
{
    /// <summary>
    /// True gives the theme's Main colour, false its Background colour.
    /// </summary>
    public class BoolToBackgroundColorConverter : IValueConverter
    {
        private readonly IConfigurationManager _configurationManager;

        public BoolToBackgroundColorConverter(IConfigurationManager configurationManager)
        {
            _configurationManager = configurationManager;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The theme is read on every call rather than kept in a field, so each conversion uses
            // the Config as it stands at that moment.
            var theme = _configurationManager.Config.ThemeColours;
            return Color.FromHex((bool)value ? theme.Main : theme.Background);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
