using Xamarin.Forms;

namespace BrivaVan.CustomControls
{
    /// <summary>
    /// Hidden picker that iOS pages focus to show their toolbar items as a list. FontName is the
    /// icon font and FontFamilyName the text font; InnerColor is a hex colour string.
    /// </summary>
    public class ToolbarPickeriOS : Picker
    {
        public static readonly BindableProperty FontNameProperty = BindableProperty.CreateAttached(
            "FontName", typeof(string), typeof(ToolbarPickeriOS), "Aller");

        public static readonly BindableProperty FontFamilyNameProperty = BindableProperty.CreateAttached(
            "FontFamilyName", typeof(string), typeof(ToolbarPickeriOS), "Aller");

        public static readonly BindableProperty InnerColorProperty = BindableProperty.CreateAttached(
            "InnerColor", typeof(string), typeof(ToolbarPickeriOS), "#FF0000");

        public string GetFontName() { return (string)GetValue(FontNameProperty); }
        public void SetFontName(string value) { SetValue(FontNameProperty, value); }

        public string GetFontFamilyName() { return (string)GetValue(FontFamilyNameProperty); }
        public void SetFontFamilyName(string value) { SetValue(FontFamilyNameProperty, value); }

        public string GetInnerColor() { return (string)GetValue(InnerColorProperty); }
        public void SetInnerColor(string value) { SetValue(InnerColorProperty, value); }

        public ToolbarPickeriOS()
        {
            SetDynamicResource(StyleProperty, "ToolbarPickeriOSStyle");
        }
    }
}
