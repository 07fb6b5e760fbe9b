/*
 * Code-behind for a login page that, once parented, hands its toolbar picker to the view model
 * and, on Android only, adds an About item to the secondary toolbar menu using the view model's
 * command and text. Hardware back presses go to the view model's BackCommand.
 */
using BrivaVan.CustomControls;
using BrivaVan.Interfaces;
using BrivaVan.ViewModels;
using Xamarin.Forms;

namespace BrivaVan.Views
{
    public partial class ObnedorUserLoginPage : CustomContentPage
    {
        IApplicationProperties _applicationProperties;

        public ObnedorUserLoginPage(IApplicationProperties applicationProperties)
        {
            InitializeComponent();
            _applicationProperties = applicationProperties;
        }
        protected override void OnParentSet()
        {
            base.OnParentSet();

            // OnParentSet runs after the binding context is set; the cast throws if it is not a
            // ObnedorUserLoginPageViewModel.
            var vm = (ObnedorUserLoginPageViewModel)BindingContext;

            vm.toolBarPickeriOS = ToolbarPicker;

            if (Device.RuntimePlatform == Device.Android)
            {
                var _aboutToolBarItem = new HideableToolbarItem()
                {
                    Command = vm.NavigateToAboutPageCommand,
                    Text = vm.AboutText,
                    Order = ToolbarItemOrder.Secondary,
                    Priority = 1,
                    IsVisible = true
                };
                ToolbarItems.Add(_aboutToolBarItem);
            }
        }

        protected override bool OnBackButtonPressed()
        {
            ((ObnedorUserLoginPageViewModel)BindingContext).BackCommand.Execute();
            // Returning true marks the press handled, so the default back navigation is skipped
            // and BackCommand alone decides.
            return true;
        }
    }
}
