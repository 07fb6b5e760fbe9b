/*
 * Makes a content page that stores a font name as a bindable value, with "Aller" as its default.
 * The value is read and written through the GetFontName and SetFontName methods, not through a
 * property.
 */
using Xamarin.Forms;

namespace BrivaVan.CustomControls
{
    public class CustomContentPage : ContentPage
    {
        #region Property
        public static readonly BindableProperty FontNameProperty = BindableProperty.CreateAttached(
                                    "FontName", typeof(string), typeof(CustomPicker), "Aller");

        public string GetFontName() { return (string)GetValue(FontNameProperty); }
        public void SetFontName(string value) { SetValue(FontNameProperty, value); }
        #endregion
    }
}
