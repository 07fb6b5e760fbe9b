using System;
using System.Globalization;
using BrivaVan.Interfaces;
using BrivaVan.Settings;
using Xamarin.Forms;

namespace BrivaVan.Converter
{
    /// <summary>
    /// Text of a tour state (a TourState or its int, e.g. Tour.StateId) in the current language, by
    /// the name of the TourState value.
    /// </summary>
    public class TourStateConverter : IValueConverter
    {
        private readonly ITranslator _translator;

        public TourStateConverter(ITranslator translator)
        {
            _translator = translator;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return _translator.GetValue(Enum.ToObject(typeof(TourState), value).ToString());
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
