/*
 * Subscribes and unsubscribes sync completion and failure handlers on the running App, and
 * forwards property saving to the current Xamarin.Forms application.
 */
using System;
using System.Threading.Tasks;
using BrivaVan.Interfaces;
using BrivaVan.Models;
using Xamarin.Forms;

namespace BrivaVan.Wrapper
{
    public class XamarinApplication : IXamarinApplication
    {
        //https://docs.microsoft.com/en-us/dotnet/standard/events/how-to-raise-and-consume-events#consuming-events
        public void AddEventHandler(EventHandler<SyncParams> SyncCompleted, EventHandler<Exception> SyncFailed)
        {
            // Needs Application.Current to be an App; otherwise the cast yields null and
            // subscribing throws.
            App application = (Application.Current as App);
            application.SyncCompleted += SyncCompleted;
            application.SyncFailed += SyncFailed;
        }
        public Application Current => Application.Current;

        /// <summary>
        /// A handler is removed only when the same delegate given to AddEventHandler is passed
        /// here.
        /// </summary>
        public void CleanupHandler(EventHandler<SyncParams> SyncCompleted, EventHandler<Exception> SyncFailed)
        {
            App application = (Application.Current as App);
            application.SyncCompleted -= SyncCompleted;
            application.SyncFailed -= SyncFailed;
        }

        public async Task SavePropertiesAsync()
        {
            await Application.Current.SavePropertiesAsync();
        }

    }
}
