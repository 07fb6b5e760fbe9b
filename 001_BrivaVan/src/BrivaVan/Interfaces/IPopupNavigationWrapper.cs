/*
 * Popup navigation contract: push a popup by RequestType with an optional CallList and NFC flag,
 * remove a popup from the stack, and report HasPopupStack.
 */
using System.Threading.Tasks;
using BrivaVan.Models.WebService;
using BrivaVan.Settings;

namespace BrivaVan.Interfaces
{
    public interface IPopupNavigationWrapper
    {
        Task PushAsync(RequestType requestType, CallList callList = null, bool isNFCPopup = false);
        Task RemovePopupFromStackAsync();
        bool HasPopupStack { get; }
    }
}
