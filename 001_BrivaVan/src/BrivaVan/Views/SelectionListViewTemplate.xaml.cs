/*
 * Code-behind for a view that only loads its XAML layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrivaVan.Views
{
	public partial class SelectionListViewTemplate : ContentView
	{
		public SelectionListViewTemplate()
		{
			InitializeComponent();
		}
	}
}
