using System.Linq;
using Rg.Plugins.Popup.Services;
using BrivaVan.Interfaces;
using BrivaVan.Wrapper;

[assembly: Xamarin.Forms.Dependency(typeof(PopupRemovaliOS13Only))]
namespace BrivaVan.Wrapper
{
    /// <summary>
    /// Tells whether a popup is showing, from the popup stack of Rg.Plugins.Popup.
    /// </summary>
    public class PopupRemovaliOS13Only : IPopupRemovaliOS13Only
    {
        public bool HasPopup()
        {
            return PopupNavigation.Instance.PopupStack.Any();
        }
    }
}
