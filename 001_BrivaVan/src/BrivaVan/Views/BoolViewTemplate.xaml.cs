/*
 * Code-behind for a view that only loads its XAML layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrivaVan.Views
{
	public partial class BoolViewTemplate : ContentView
	{
		public BoolViewTemplate()
		{
			InitializeComponent();
		}
	}
}
