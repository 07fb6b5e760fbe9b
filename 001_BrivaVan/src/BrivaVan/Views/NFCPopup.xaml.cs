/*
 * Popup page that, when constructed, shows the given request type string in its requestTypeName
 * label.
 */
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using BrivaVan.CustomControls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrivaVan.Views
{
    public partial class NFCPopup : PopupPage
    {
        public NFCPopup(string requestType)
        {
            InitializeComponent();
            requestTypeName.Text = requestType;          
        }
    }
}
