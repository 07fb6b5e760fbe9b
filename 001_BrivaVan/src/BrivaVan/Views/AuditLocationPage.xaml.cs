using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace BrivaVan.Views
{
	[XamlFilePath("Views\\AuditLocationPage.xaml")]
	public partial class AuditLocationPage : ContentPage
	{
		/// <summary>
		/// InitializeComponent builds the page from its XAML; nothing else happens here.
		/// </summary>
		public AuditLocationPage()
		{
			InitializeComponent();
		}
	}
}
