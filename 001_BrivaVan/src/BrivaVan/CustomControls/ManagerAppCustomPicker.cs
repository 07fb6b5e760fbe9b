using Xamarin.Forms;

namespace BrivaVan.CustomControls
{
    /// <summary>
    /// CustomPicker of the location manager app, with a hex colour string for the disabled state.
    /// </summary>
    public class ManagerAppCustomPicker : CustomPicker
    {
        public static readonly BindableProperty DisabledColorProperty = BindableProperty.CreateAttached(
            "DisabledColor", typeof(string), typeof(ManagerAppCustomPicker), "#FF0000");

        public string GetDisabledColor() { return (string)GetValue(DisabledColorProperty); }
        public void SetDisabledColor(string value) { SetValue(DisabledColorProperty, value); }

        public ManagerAppCustomPicker()
        {
            SetDynamicResource(StyleProperty, "ManagerAppPickerStyle");
        }
    }
}
