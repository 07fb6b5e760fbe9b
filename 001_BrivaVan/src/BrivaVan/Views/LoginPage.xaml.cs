/*
 * Login screen code-behind that hides the back button and closes the app when back is pressed.
 * Once a parent is set, it passes its toolbar picker to the view model, so the binding context
 * must be a LoginPageViewModel by then.
 */
using BrivaVan.Interfaces;
using BrivaVan.ViewModels;
using Xamarin.Forms;

namespace BrivaVan.Views
{
	public partial class LoginPage : ContentPage
	{
		private readonly IOperatingSystemMethods _operatingSystemMethods;
		
		public LoginPage(IOperatingSystemMethods operatingSystemMethods)
		{
			InitializeComponent();
			NavigationPage.SetHasBackButton(this, false);
			_operatingSystemMethods = operatingSystemMethods;
		}

		protected override void OnParentSet()
		{
			base.OnParentSet();
			((LoginPageViewModel) BindingContext).toolBarPickeriOS = ToolbarPicker;
		}

		protected override bool OnBackButtonPressed()
		{
			_operatingSystemMethods.CloseApp();
			return base.OnBackButtonPressed();
		}

	}
}
