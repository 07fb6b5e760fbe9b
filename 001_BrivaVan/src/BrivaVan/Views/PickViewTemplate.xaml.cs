using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrivaVan.Views
{
	[XamlFilePath("Views\\FormFieldTemplates\\v1_0_0\\PickViewTemplate.xaml")]
	public partial class PickViewTemplate : ContentView
	{
		public PickViewTemplate()
		{
			// Template view built entirely by InitializeComponent from its XAML.
			InitializeComponent();
		}
	}
}
