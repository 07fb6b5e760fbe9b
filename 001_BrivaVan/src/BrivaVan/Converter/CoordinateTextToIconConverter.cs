using System;
using System.Globalization;
using System.Text.RegularExpressions;
using BrivaVan.Interfaces;
using BrivaVan.Utilities;
using Xamarin.Forms;

namespace BrivaVan.Converter
{
    /// <summary>
    /// A location's coordinates marker (set when the location has a GPS position) as the location
    /// icon; without a position, the text "Unknown" in the current language.
    /// </summary>
    public class CoordinateTextToIconConverter : IValueConverter
    {
        private readonly ITranslator _translator;

        public CoordinateTextToIconConverter(ITranslator translator)
        {
            _translator = translator;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return string.IsNullOrEmpty(value as string)
                ? _translator.GetValue("Unknown")
                : Regex.Unescape(CaltemexFonts.GetFontUnicodeCharacter("icon-location"));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
