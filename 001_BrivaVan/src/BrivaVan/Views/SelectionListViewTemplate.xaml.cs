using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrivaVan.Views
{
	[XamlFilePath("Views\\FormFieldTemplates\\v1_0_0\\SelectionListViewTemplate.xaml")]
	public partial class SelectionListViewTemplate : ContentView
	{
		public SelectionListViewTemplate()
		{
			// Template view built entirely by InitializeComponent from its XAML.
			InitializeComponent();
		}
	}
}
