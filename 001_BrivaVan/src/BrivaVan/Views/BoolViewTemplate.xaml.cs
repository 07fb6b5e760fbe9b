using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrivaVan.Views
{
	[XamlFilePath("Views\\FormFieldTemplates\\v1_0_0\\BoolViewTemplate.xaml")]
	public partial class BoolViewTemplate : ContentView
	{
		public BoolViewTemplate()
		{
			// Template view built entirely by InitializeComponent from its XAML.
			InitializeComponent();
		}
	}
}
