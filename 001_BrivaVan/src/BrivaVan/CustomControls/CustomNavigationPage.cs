/*
 * Holds navigation-page look settings as attached bindable properties with string values: a body
 * font name and a title font name, both defaulting to "Aller", and a title color kept as a hex
 * string defaulting to "#FF0000". Each Get/Set pair reads or writes its value on this page
 * instance.
 */
using Xamarin.Forms;

namespace BrivaVan.CustomControls
{
    public class CustomNavigationPage : NavigationPage
    {

		public static readonly BindableProperty FontNameProperty = BindableProperty.CreateAttached(
			"FontName",
			typeof(string),
			typeof(CustomNavigationPage),
			"Aller");

		/// <summary>
		/// This works even though TitleFontNameProperty is declared further down, because static
		/// fields are set before any instance exists to call this method.
		/// </summary>
		public string GetTitleFontName ()
		{
			return (string)GetValue (TitleFontNameProperty);
		}

		public void SetTitleFontName (string value)
		{
			SetValue (TitleFontNameProperty, value);
		}

		public string GetFontName ()
		{
			return (string)GetValue (FontNameProperty);
		}

		public void SetFontName (string value)
		{
			SetValue (FontNameProperty, value);
		}

		public static readonly BindableProperty NavigationBarTitleColorProperty = BindableProperty.CreateAttached(
			"NavigationBarTitleColor",
			typeof(string),
			typeof(CustomNavigationPage),
			"#FF0000");

		public string GetNavigationBarTitleColor ()
		{
			return (string)GetValue (NavigationBarTitleColorProperty);
		}

		public void SetNavigationBarTitleColor (string value)
		{
			SetValue (NavigationBarTitleColorProperty, value);
		}

		public static readonly BindableProperty TitleFontNameProperty = BindableProperty.CreateAttached(
			"TitleFontName",
			typeof(string),
			typeof(CustomNavigationPage),
			"Aller");
    }
}
