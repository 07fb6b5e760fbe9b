/*
 * Turns the bool TourLocation.IsAccessible into a theme text Color, BackgroundContrast when true
 * and HintText when false, read from the injected configuration manager.
 */
using System;
using System.Globalization;
using BrivaVan.Interfaces;
using Xamarin.Forms;

namespace BrivaVan.Converter
{
    /// <summary>
    /// Text colour of a checkpoint by TourLocation.IsAccessible: accessible in BackgroundContrast,
    /// otherwise in the HintText colour.
    /// </summary>
    public class TourLocationIsAccessibleToTextColorConverter : IValueConverter
    {
        private readonly IConfigurationManager _configurationManager;

        public TourLocationIsAccessibleToTextColorConverter(IConfigurationManager configurationManager)
        {
            _configurationManager = configurationManager;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // ThemeColours is fetched on each call, so the colours follow the Config current at
            // conversion time.
            var theme = _configurationManager.Config.ThemeColours;
            // The value must be a boxed bool; a null fails the cast.
            return Color.FromHex((bool)value ? theme.BackgroundContrast : theme.HintText);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
