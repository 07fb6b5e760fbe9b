using System;
using System.Globalization;
using System.Text.RegularExpressions;
using BrivaVan.Utilities;
using Xamarin.Forms;

namespace BrivaVan.Converter
{
    /// <summary>
    /// An icon name of the icon font (e.g. "icon-nfc") as its character; an unknown name gives an
    /// empty string.
    /// </summary>
    public class StringToIconConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is string icon ? Regex.Unescape(CaltemexFonts.GetFontUnicodeCharacter(icon)) : string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
