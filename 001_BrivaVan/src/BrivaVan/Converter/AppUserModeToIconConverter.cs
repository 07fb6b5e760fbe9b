/*
 * Picks the icon-font character for a UserMode: Multi and Shared each get their own icon, and
 * every other value falls to the single-user icon.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using BrivaVan.Settings;
using BrivaVan.Utilities;
using Xamarin.Forms;

namespace BrivaVan.Converter
{
    /// <summary>
    /// The icon of a UserMode: one user, several users or shared users.
    /// </summary>
    public class AppUserModeToIconConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a boxed UserMode; a null fails the cast.
            var icon = (UserMode)value == UserMode.Multi ? Constants.MULTI_USER_MODE_ICON
                : (UserMode)value == UserMode.Shared ? Constants.SHARED_USER_MODE_ICON : Constants.SINGLE_USER_MODE_ICON;
            // Regex.Unescape turns any escape sequences in the looked-up text into the characters
            // themselves.
            return Regex.Unescape(CaltemexFonts.GetFontUnicodeCharacter(icon));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
