/*
 * Code-behind that hides the back button and, once a parent is set, hands the ToolbarPicker
 * control to the page's view model.
 */
using BrivaVan.ViewModels;
using Xamarin.Forms;

namespace BrivaVan.Views
{
    public partial class RegistrationPageLocationManager
    {
		public RegistrationPageLocationManager()
        {
            InitializeComponent();
            NavigationPage.SetHasBackButton(this, false);
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            // The cast throws unless BindingContext is a RegistrationPageLocationManagerViewModel.
            var x = (RegistrationPageLocationManagerViewModel)BindingContext;
            x.pickeriOS = ToolbarPicker;
        }
    }
}
