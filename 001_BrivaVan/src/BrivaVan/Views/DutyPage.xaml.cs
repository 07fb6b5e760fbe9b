/*
 * Page built on CustomContentPage that only loads its XAML layout in the constructor.
 */
using DLToolkit.Forms.Controls;
using BrivaVan.CustomControls;
using BrivaVan.Models.Sync;
using BrivaVan.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrivaVan.Views
{
	public partial class DutyPage : CustomContentPage
	{
		public DutyPage()
		{
			InitializeComponent();
		}
	}
}
