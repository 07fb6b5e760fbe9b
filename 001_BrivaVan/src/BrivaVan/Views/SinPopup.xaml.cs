/*
 * Popup page that keeps a request type and an optional call list from its constructor. When it is
 * attached to a parent, it copies both into its SinPopupViewModel and asks that view model to show
 * the PIN window.
 */
using Rg.Plugins.Popup.Pages;
using BrivaVan.CustomControls;
using BrivaVan.Settings;
using BrivaVan.Models.WebService;
using Xamarin.Forms;
using BrivaVan.ViewModels;

namespace BrivaVan.Views
{
    public partial class SinPopup : PopupPage
    {
        readonly RequestType _requestType;
        readonly CallList _callList;

        public SinPopup(RequestType requestType, CallList callList = null)
        {
            InitializeComponent();
            _requestType = requestType;
            _callList = callList;
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            var x = (SinPopupViewModel)BindingContext;
            x._requestType = _requestType;
            x._callList = _callList;
            // Runs after both fields are copied, so the view model already holds them when the
            // window is shown.
            x.ShowPinSinPopUpWindow(_requestType);
        }
    }
}
