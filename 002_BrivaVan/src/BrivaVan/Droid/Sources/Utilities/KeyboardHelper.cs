/*
 * Hides the soft keyboard for the current activity and then clears focus from its window's decor
 * view.
 */
using Android.App;
using Android.Content;
using Android.Views.InputMethods;
using NLog;
using BrivaVan.Interfaces;

namespace BrivaVan.Droid.Sources.Utilities
{
    public class KeyboardHelper : IKeyboardHelper
    {
        public void HideKeyboard()
        {
            Context currentContext = MainActivity.CurrentActivity;
            
            // The pattern match both fetches the service and requires the current context to be an
            // Activity. If either fails, nothing happens.
            if (currentContext.GetSystemService(Context.InputMethodService) is InputMethodManager inputMethodManager && currentContext is Activity)
            {
                var activity = currentContext as Activity;
                // CurrentFocus is null when no view has focus, which leaves token null.
                var token = (currentContext as Activity).CurrentFocus?.WindowToken;
                inputMethodManager.HideSoftInputFromWindow(token, HideSoftInputFlags.None);
                activity.Window.DecorView.ClearFocus();
            }
        }


    }
}
