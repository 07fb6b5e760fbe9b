/*
 * Code-behind page that loads its XAML layout. When an item is picked in the location names list,
 * it scrolls that list so the item is in view, without animation.
 */
using BrivaVan.Models.Sync;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrivaVan.Views
{
	public partial class AuditPage : ContentPage
	{
		public AuditPage()
		{
			InitializeComponent();
		}

		private void AuditLocationNamesList_OnItemSelected(object sender, SelectedItemChangedEventArgs e)
		{
			// The cast assumes every item in this list is a TourLocation.
			var location = (TourLocation)e.SelectedItem;
			AuditLocationsNamesList.ScrollTo(location, ScrollToPosition.MakeVisible, false);
		}
	}
}
