using System;
using System.Globalization;
using System.Text.RegularExpressions;
using BrivaVan.Settings;
using BrivaVan.Utilities;
using Xamarin.Forms;

namespace BrivaVan.Converter
{
    /// <summary>
    /// Icon of a tag type id (TagType as int?): NFC or QR code; no tag gives an empty string.
    /// </summary>
    public class TagTypeIdToIconConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (value as int?)
            {
                case (int)TagType.Nfc:
                    return Regex.Unescape(CaltemexFonts.GetFontUnicodeCharacter("icon-nfc"));
                case (int)TagType.Qr:
                    return Regex.Unescape(CaltemexFonts.GetFontUnicodeCharacter("icon-qrcode"));
                default:
                    return string.Empty;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
