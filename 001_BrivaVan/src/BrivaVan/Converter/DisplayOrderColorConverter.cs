using System;
using System.Globalization;
using BrivaVan.Interfaces;
using Xamarin.Forms;

namespace BrivaVan.Converter
{
    /// <summary>
    /// Colour of an incident type by its display order: a favourite (any order but -1) in the
    /// theme's Main colour, the others in BackgroundContrast.
    /// </summary>
    public class DisplayOrderColorConverter : IValueConverter
    {
        private readonly IConfigurationManager _configurationManager;

        public DisplayOrderColorConverter(IConfigurationManager configurationManager)
        {
            _configurationManager = configurationManager;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var theme = _configurationManager.Config.ThemeColours;
            return Color.FromHex((int)value == -1 ? theme.BackgroundContrast : theme.Main);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
