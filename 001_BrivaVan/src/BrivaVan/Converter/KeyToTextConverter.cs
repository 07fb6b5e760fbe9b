using System;
using System.Globalization;
using BrivaVan.Interfaces;
using Xamarin.Forms;

namespace BrivaVan.Converter
{
    /// <summary>
    /// Text of a translation key (any value, by its ToString) in the current language.
    /// </summary>
    public class KeyToTextConverter : IValueConverter
    {
        private readonly ITranslator _translator;

        public KeyToTextConverter(ITranslator translator)
        {
            _translator = translator;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return _translator.GetValue(value?.ToString());
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
