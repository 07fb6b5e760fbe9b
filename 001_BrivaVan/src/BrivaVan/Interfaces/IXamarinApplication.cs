/*
 * Application wrapper: the current Xamarin.Forms Application, async property saving, and add and
 * cleanup calls that take the same sync-completed and sync-failed handler pair.
 */
using System;
using System.Threading.Tasks;
using BrivaVan.Models;
using Xamarin.Forms;

namespace BrivaVan.Interfaces
{
    public interface IXamarinApplication
    {
        Application Current { get; }
        Task SavePropertiesAsync();
        void AddEventHandler(EventHandler<SyncParams> SyncCompleted, EventHandler<Exception> SyncFailed);
        void CleanupHandler(EventHandler<SyncParams> SyncCompleted, EventHandler<Exception> SyncFailed);
    }
}
