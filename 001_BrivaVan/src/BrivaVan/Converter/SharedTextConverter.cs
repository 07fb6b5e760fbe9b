using System;
using System.Globalization;
using BrivaVan.Interfaces;
using BrivaVan.Settings;
using Xamarin.Forms;

namespace BrivaVan.Converter
{
    /// <summary>
    /// Shows the bound text only in shared user mode; in the other modes it gives an empty string.
    /// </summary>
    public class SharedTextConverter : IValueConverter
    {
        private readonly IConfigurationManager _configurationManager;

        public SharedTextConverter(IConfigurationManager configurationManager)
        {
            _configurationManager = configurationManager;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return _configurationManager.AppUserMode == UserMode.Shared ? value : string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
