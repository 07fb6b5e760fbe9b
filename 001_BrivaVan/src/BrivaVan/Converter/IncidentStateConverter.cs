using System;
using System.Globalization;
using BrivaVan.Interfaces;
using BrivaVan.Settings;
using Xamarin.Forms;

namespace BrivaVan.Converter
{
    /// <summary>
    /// Text of an incident state (an IncidentBaseState or its int) in the current language, by the
    /// name of the IncidentBaseState value.
    /// </summary>
    public class IncidentStateConverter : IValueConverter
    {
        private readonly ITranslator _translator;

        public IncidentStateConverter(ITranslator translator)
        {
            _translator = translator;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return _translator.GetValue(Enum.ToObject(typeof(IncidentBaseState), value).ToString());
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
