/*
 * Declares background sync: start from configuration or from SyncParams, a settable running flag,
 * cancel with or without a token, and revert local changes.
 */
using System;
using BrivaVan.Interfaces;
using BrivaVan.Models;

namespace BrivaVan.Data
{
    public interface ISyncService
    {
        Boolean StartBackgroundSync(IConfigurationManager configurationManager, Boolean awaited = false);
        Boolean IsSyncRunning { get; set; }
        void StartBackgroundSync(SyncParams syncParams, Boolean awaited = false);
        void RevertLocalChanges();
        void Cancel();
        void Cancel(Int32 cancelToken);
    }
}
