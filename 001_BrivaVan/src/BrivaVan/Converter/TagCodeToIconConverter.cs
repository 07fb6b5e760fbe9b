using System;
using System.Globalization;
using System.Text.RegularExpressions;
using BrivaVan.Interfaces;
using BrivaVan.Utilities;
using Xamarin.Forms;

namespace BrivaVan.Converter
{
    /// <summary>
    /// A location's tag code marker (set when the location has a tag) as the tag icon; without a
    /// tag, the text "Unknown" in the current language.
    /// </summary>
    public class TagCodeToIconConverter : IValueConverter
    {
        private readonly ITranslator _translator;

        public TagCodeToIconConverter(ITranslator translator)
        {
            _translator = translator;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return string.IsNullOrEmpty(value as string)
                ? _translator.GetValue("Unknown")
                : Regex.Unescape(CaltemexFonts.GetFontUnicodeCharacter("icon-tag"));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
