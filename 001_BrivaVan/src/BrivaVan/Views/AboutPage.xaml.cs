/*
 * Code-behind for a Xamarin.Forms page compiled from XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrivaVan.Views {
	/// <summary>
	/// About page.
	/// </summary>
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AboutPage : ContentPage {

		public AboutPage() {
			// Builds the XAML-defined content; must run before touching any page elements.
			InitializeComponent();
		}
	}
}
