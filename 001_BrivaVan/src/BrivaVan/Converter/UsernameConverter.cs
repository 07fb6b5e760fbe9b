using System;
using System.Globalization;
using BrivaVan.Interfaces;
using Xamarin.Forms;

namespace BrivaVan.Converter
{
    /// <summary>
    /// The bound user name; without one, the name of the app's user mode in the current language
    /// (SingleUserMode, MultiUserMode or SharedUserMode).
    /// </summary>
    public class UsernameConverter : IValueConverter
    {
        private readonly IConfigurationManager _configurationManager;
        private readonly ITranslator _translator;

        public UsernameConverter(IConfigurationManager configurationManager, ITranslator translator)
        {
            _configurationManager = configurationManager;
            _translator = translator;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var username = value as string;
            return string.IsNullOrEmpty(username) ? _translator.GetValue(_configurationManager.AppUserMode + "UserMode") : username;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
