/*
 * Page built on CustomContentPage that only loads its XAML layout.
 */
using BrivaVan.CustomControls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrivaVan.Views
{
	public partial class EmployeePage : CustomContentPage
	{
		public EmployeePage()
		{
			InitializeComponent();
		}
	}
}
