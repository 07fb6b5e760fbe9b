using System;
using System.Globalization;
using BrivaVan.Interfaces;
using BrivaVan.Settings;
using Xamarin.Forms;

namespace BrivaVan.Converter
{
    /// <summary>
    /// Text of a call type (a CallType or its int, e.g. a call list's type) in the current
    /// language, by the name of the CallType value.
    /// </summary>
    public class CallTypeToTextConverter : IValueConverter
    {
        private readonly ITranslator _translator;

        public CallTypeToTextConverter(ITranslator translator)
        {
            _translator = translator;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return _translator.GetValue(Enum.ToObject(typeof(CallType), value).ToString());
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
