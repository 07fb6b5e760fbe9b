using Rg.Plugins.Popup.Pages;
using BrivaVan.ViewModels;

namespace BrivaVan.Views
{
    public partial class PortalCredentialsPopup : PopupPage
    {
        public PortalCredentialsPopup()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Prepares the view model's prompt once the popup is shown.
        /// </summary>
        protected override void OnParentSet()
        {
            base.OnParentSet();
            ((PortalCredentialsPopupViewModel)BindingContext).ShowUsernamePasswordPopUpWindow();
        }
    }
}
