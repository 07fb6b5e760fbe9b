using System;
using System.Globalization;
using BrivaVan.Interfaces;
using BrivaVan.Settings;
using Xamarin.Forms;

namespace BrivaVan.Converter
{
    /// <summary>
    /// Text colour of a form by its FormState: a form in progress (Started or Resumed) in the
    /// theme's Main colour, any other in BackgroundContrast.
    /// </summary>
    public class FormStatusToTextColorConverter : IValueConverter
    {
        private readonly IConfigurationManager _configurationManager;

        public FormStatusToTextColorConverter(IConfigurationManager configurationManager)
        {
            _configurationManager = configurationManager;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var theme = _configurationManager.Config.ThemeColours;
            var state = (FormState)value;
            return Color.FromHex(state == FormState.Started || state == FormState.Resumed ? theme.Main : theme.BackgroundContrast);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
