using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrivaVan.Views
{
	[XamlFilePath("Views\\FormFieldTemplates\\v1_0_0\\RatingViewTemplate.xaml")]
	public partial class RatingViewTemplate : ContentView
	{
		public RatingViewTemplate()
		{
			// Template view built entirely by InitializeComponent from its XAML.
			InitializeComponent();
		}
	}
}
