// Stand-in for Toasts.Forms.Plugin (IToastNotificator). The platform registers its own in DependencyService.
using System;
using System.Threading.Tasks;

namespace Plugin.Toasts
{
    /// <summary>
    /// Shows a toast; the answer is true when the user tapped it.
    /// </summary>
    public interface IToastNotificator
    {
        Task<bool> Notify(ToastNotificationType type, string title, string description, TimeSpan duration, object context = null, bool clickable = true);
    }
}
