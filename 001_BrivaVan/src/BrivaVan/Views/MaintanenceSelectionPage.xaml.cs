/*
 * Maintenance selection page that hides the back button and, once a parent is set, passes its
 * toolbar picker to its MaintanenceSelectionPageViewModel binding context.
 */
using BrivaVan.CustomControls;
using BrivaVan.ViewModels;
using Xamarin.Forms;

namespace BrivaVan.Views
{
    public partial class MaintanenceSelectionPage : CustomContentPage
	{
		public MaintanenceSelectionPage()
		{
			InitializeComponent();
            NavigationPage.SetHasBackButton(this, false);
		}

		protected override void OnParentSet()
		{
			base.OnParentSet();
			((MaintanenceSelectionPageViewModel) BindingContext).pickeriOS = ToolbarPicker;
		}
	}
}
