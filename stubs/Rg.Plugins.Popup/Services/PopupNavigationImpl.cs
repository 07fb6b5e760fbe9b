// Stand-in for Rg.Plugins.Popup (the default popup navigation).
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Services
{
    /// <summary>
    /// Keeps the popup stack. A pushed popup is parented to the application once (its
    /// OnParentSet runs then) and gets its appearing call; a popped one gets its disappearing call.
    /// </summary>
    public class PopupNavigationImpl : IPopupNavigation
    {
        private readonly List<PopupPage> _popupStack = new List<PopupPage>();

        public IReadOnlyList<PopupPage> PopupStack => _popupStack.AsReadOnly();

        public Task PushAsync(PopupPage page, bool animate = true)
        {
            if (page == null)
            {
                throw new ArgumentNullException(nameof(page));
            }
            if (_popupStack.Contains(page))
            {
                throw new InvalidOperationException("This popup is already shown.");
            }
            if (page.Parent == null)
            {
                page.Parent = Application.Current;
            }
            _popupStack.Add(page);
            page.SendAppearing();
            // The stub completes at once, ignores animate and shows nothing on a platform; the
            // library's push instead waits for the platform to show the popup and for any
            // animation.
            return Task.CompletedTask;
        }

        public Task PopAsync(bool animate = true)
        {
            if (_popupStack.Count == 0)
            {
                throw new InvalidOperationException("No popup is shown.");
            }
            Remove(_popupStack[_popupStack.Count - 1]);
            return Task.CompletedTask;
        }

        public Task PopAllAsync(bool animate = true)
        {
            if (_popupStack.Count == 0)
            {
                throw new InvalidOperationException("No popup is shown.");
            }
            while (_popupStack.Count > 0)
            {
                Remove(_popupStack[_popupStack.Count - 1]);
            }
            return Task.CompletedTask;
        }

        private void Remove(PopupPage page)
        {
            _popupStack.Remove(page);
            page.SendDisappearing();
        }
    }
}
