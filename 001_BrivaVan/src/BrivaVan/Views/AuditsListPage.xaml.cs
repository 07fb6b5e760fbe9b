/*
 * Code-behind for a page that only loads its XAML layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrivaVan.Views
{
	public partial class AuditsListPage : ContentPage
	{
		public AuditsListPage()
		{
			InitializeComponent();
		}
	}
}
