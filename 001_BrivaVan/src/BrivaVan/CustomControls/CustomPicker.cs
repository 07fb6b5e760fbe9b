/*
 * Extends the picker with four attached bindable properties: a font name defaulting to "Aller", an
 * underline color kept as a hex string, and two boolean flags defaulting to false. Each is exposed
 * through Get/Set methods on the instance, and the constructor links the picker's style to a
 * shared resource.
 */
using Xamarin.Forms;

namespace BrivaVan.CustomControls
{
	public class CustomPicker : Picker
	{
		public static readonly BindableProperty FontNameProperty = BindableProperty.CreateAttached(
			"FontName",
			typeof(string),
			typeof(CustomPicker),
			"Aller");

		public static readonly BindableProperty UnderlineColorProperty = BindableProperty.CreateAttached (
			"UnderlineColor",
			typeof(string),
			typeof(CustomEntry),
			"#FF0000");

		public static readonly BindableProperty IsSettingPageProperty = BindableProperty.CreateAttached (
			"IsSettingPage",
			typeof(bool),
			typeof(CustomPicker),
			false);

		public static readonly BindableProperty IsTourPickerProperty = BindableProperty.CreateAttached (
			"IsTourPicker",
			typeof(bool),
			typeof(CustomPicker),
			false);

		public bool GetIsTourPicker() {
			return (bool)GetValue(IsTourPickerProperty);
		}

		public void SetIsTourPicker(bool value) {
			SetValue(IsTourPickerProperty, value);
		}

		public bool GetIsSettingPage() {
			return (bool)GetValue (IsSettingPageProperty);
		}

		public void SetIsSettingPage (bool value) {
			SetValue (IsSettingPageProperty, value);
		}

		public string GetFontName ()
		{
			return (string)GetValue (FontNameProperty);
		}

		public void SetFontName (string value)
		{
			SetValue (FontNameProperty, value);
		}

		public string GetUnderlineColor (){
			return (string)GetValue (UnderlineColorProperty);
		}

		public void SetUnderlineColor (string value){
			SetValue (UnderlineColorProperty, value);
		}

		public CustomPicker ()
		{
			// Binds Style dynamically to the resource keyed "PickerStyle", so the picker takes
			// that style when the key is found in resources and follows later replacements of it.
			SetDynamicResource (StyleProperty, "PickerStyle");
		}
	}
}
