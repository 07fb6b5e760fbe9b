/*
 * Page code-behind that builds its XAML layout, shows a navigation back button, and leaves back
 * presses to the base page's handling.
 */
using BrivaVan.CustomControls;
using BrivaVan.Models;
using BrivaVan.Services;
using BrivaVan.ViewModels;
using Xamarin.Forms;

namespace BrivaVan.Views
{
	public partial class AddEditLocationPage : CustomContentPage
	{
		public AddEditLocationPage() : base()
		{
			InitializeComponent();
			// Only takes effect when this page is shown inside a NavigationPage.
			NavigationPage.SetHasBackButton(this, true);
		}

		protected override bool OnBackButtonPressed()
		{
			return base.OnBackButtonPressed();
		}



	}
}
