using System;
using System.Threading.Tasks;
using Plugin.Toasts;
using BrivaVan.Interfaces;
using BrivaVan.Services;
using Xamarin.Forms;

[assembly: Dependency(typeof(NotificationGenerator))]
namespace BrivaVan.Services
{
    /// <summary>
    /// Shows a notice through the device's toast notificator (Plugin.Toasts), which draws it in the
    /// theme colours.
    /// </summary>
    public class NotificationGenerator : INotificationGenerator
    {
        /// <summary>
        /// An important notice shows as a warning, others as information. True when the user
        /// tapped the notice.
        /// </summary>
        public Task<bool> Notify(string title, string message, TimeSpan duration, IConfigurationManager configurationManager, bool isImportant = false)
        {
            var type = isImportant ? ToastNotificationType.Warning : ToastNotificationType.Info;
            return DependencyService.Get<IToastNotificator>().Notify(type, title, message, duration, null, true);
        }
    }
}
