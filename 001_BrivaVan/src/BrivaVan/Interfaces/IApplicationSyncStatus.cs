/*
 * Lets a caller attach and detach three sync handlers (progress text, failure exception and
 * completion SyncParams) and read the current SyncStatus.
 */
using System;
using BrivaVan.Models;
using BrivaVan.Settings;

namespace BrivaVan.Interfaces
{
    public interface IApplicationSyncStatus
    {
        void SetupEventHandlerForSync(EventHandler<string> SyncProgress, EventHandler<Exception> SyncFailed, EventHandler<SyncParams> SyncCompleted);
        void TearDownEventHandlerForSync(EventHandler<string> SyncProgress, EventHandler<Exception> SyncFailed, EventHandler<SyncParams> SyncCompleted);

        SyncStatus CurrentSyncStatus
        {
            get;
        }
    }

}
