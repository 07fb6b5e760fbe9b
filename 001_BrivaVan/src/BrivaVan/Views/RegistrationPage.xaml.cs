using BrivaVan.ViewModels;
using Xamarin.Forms;

namespace BrivaVan.Views
{
    public partial class RegistrationPage : ContentPage
    {
        public RegistrationPage()
        {
            InitializeComponent();
            NavigationPage.SetHasBackButton(this, false);
        }

        /// <summary>
        /// BindingContext must already be a RegistrationPageViewModel here, or the cast throws.
        /// </summary>
        protected override void OnParentSet()
        {
            base.OnParentSet();
            ((RegistrationPageViewModel)BindingContext).toolBarPickeriOS = ToolbarPicker;
        }
    }
}
