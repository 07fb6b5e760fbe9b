/*
 * Gives callers the App instance's sync status and sync events through an interface, so they need
 * not cast Application.Current themselves. Setup and teardown must receive the same handler
 * instances, because removing a delegate only detaches one equal to a delegate that was added.
 */
using System;
using BrivaVan.Interfaces;
using BrivaVan.Models;
using BrivaVan.Settings;
using Xamarin.Forms;

namespace BrivaVan.Wrapper
{
    public class ApplicationSyncStatus : IApplicationSyncStatus
    {
        /// <summary>
        /// Read from the App on every access and never cached.
        /// </summary>
        public SyncStatus CurrentSyncStatus => (((App)Application.Current).CurrentSyncStatus);

        public void SetupEventHandlerForSync(EventHandler<string> SyncProgress, EventHandler<Exception> SyncFailed, EventHandler<SyncParams> SyncCompleted)
        {
            ((App)Application.Current).SyncProgress += SyncProgress;
            ((App)Application.Current).SyncFailed += SyncFailed;
            ((App)Application.Current).SyncCompleted += SyncCompleted;
        }

        public void TearDownEventHandlerForSync(EventHandler<string> SyncProgress, EventHandler<Exception> SyncFailed, EventHandler<SyncParams> SyncCompleted)
        {
            ((App)Application.Current).SyncProgress -= SyncProgress;
            ((App)Application.Current).SyncFailed -= SyncFailed;
            ((App)Application.Current).SyncCompleted -= SyncCompleted;
        }
    }
}
