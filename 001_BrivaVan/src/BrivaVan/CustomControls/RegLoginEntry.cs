using Xamarin.Forms;

namespace BrivaVan.CustomControls
{
    /// <summary>
    /// Entry of the registration and login pages. A SIN entry draws its underline in the main
    /// contrast colour instead of the underline colour.
    /// </summary>
    public class RegLoginEntry : CustomEntry
    {
        public static readonly BindableProperty MainContrastColorProperty = BindableProperty.CreateAttached(
            "MainContrastColor", typeof(string), typeof(RegLoginEntry), "#FFFFFF");

        public static readonly BindableProperty IsSinEntryProperty = BindableProperty.CreateAttached(
            "IsSinEntry", typeof(bool), typeof(RegLoginEntry), false);

        public string GetMainContrastColor() { return (string)GetValue(MainContrastColorProperty); }
        public void SetMainContrastColor(string value) { SetValue(MainContrastColorProperty, value); }

        public bool GetIsSinEntry() { return (bool)GetValue(IsSinEntryProperty); }
        public void SetIsSinEntry(bool value) { SetValue(IsSinEntryProperty, value); }

        public RegLoginEntry()
        {
            SetDynamicResource(StyleProperty, "RegistrationLoginStyle");
        }
    }
}
