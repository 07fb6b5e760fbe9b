using System;
using System.Threading;
using System.Threading.Tasks;
using BrivaVan.Interfaces;
using BrivaVan.Models;
using Xamarin.Forms;

namespace BrivaVan.Data
{
    /// <summary>
    /// The app side of a sync of the site database: one sync at a time in the background, its
    /// progress, completion and failure reported to the running App or ManagerApp (on the main
    /// thread), which keep the sync flags and the retry back-off. Subclasses do the sync itself.
    /// </summary>
    public abstract class BaseSyncService : ISyncService
    {
        /// <summary>
        /// Shared by every instance, as there is one site database to sync.
        /// </summary>
        private static readonly object _lock = new object();
        private static bool _isSyncRunning;
        private static int _lastCancelToken;
        private static CancellationTokenSource _cancellation;

        protected readonly IConfigurationManager _configurationManager;
        private readonly IDataService _dataService;
        private readonly ILoggingService _loggingService;
        private readonly IApplicationProperties _applicationProperties;

        /// <summary>
        /// The data service is the DependencyService one, as everywhere in the app.
        /// </summary>
        protected BaseSyncService(IConfigurationManager configurationManager, IDependencyServiceWrapper dependencyService, ILoggingService loggingService, IApplicationProperties applicationProperties)
        {
            _configurationManager = configurationManager;
            _dataService = dependencyService.Get<IDataService>();
            _loggingService = loggingService;
            _applicationProperties = applicationProperties;
        }

        /// <summary>
        /// The current site's sync: its database file, the sync server (Config.ZumeroUrl) and the
        /// site's credentials, which the configuration decrypts from the punch response (App) or
        /// the site details (ManagerApp).
        /// </summary>
        public static SyncParams GetSyncParams(IConfigurationManager configurationManager)
        {
            string user = configurationManager.ZumeroUsername;
            return new SyncParams
            {
                DatabasePath = configurationManager.GetCurrentAppPath(),
                ServerUrl = configurationManager.Config.ZumeroUrl,
                RemoteDatabaseName = user,
                Username = user,
                Password = configurationManager.ZumeroPassword
            };
        }

        public bool IsSyncRunning
        {
            get { lock (_lock) return _isSyncRunning; }
            set { lock (_lock) _isSyncRunning = value; }
        }

        /// <summary>
        /// Syncs the current site; a previous site left with changes to sync (see
        /// IConfigurationManager.SetPreviousSiteConnectionInfo) is synced first. False when a sync
        /// is running or no site is known.
        /// </summary>
        public bool StartBackgroundSync(IConfigurationManager configurationManager, bool awaited = false)
        {
            SyncParams current = GetSyncParams(configurationManager);
            if (string.IsNullOrEmpty(current.Username))
            {
                return false;
            }

            var (databasePath, siteId, password) = configurationManager.GetSiteSwitchInfo(current.Username);
            SyncParams previous = string.IsNullOrEmpty(databasePath) ? null
                : new SyncParams { DatabasePath = databasePath, ServerUrl = current.ServerUrl, RemoteDatabaseName = siteId, Username = siteId, Password = password };
            return Start(current, previous, awaited);
        }

        /// <summary>
        /// Does nothing while a sync runs; awaited blocks until this one has finished.
        /// </summary>
        public void StartBackgroundSync(SyncParams syncParams, bool awaited = false)
        {
            Start(syncParams, null, awaited);
        }

        private bool Start(SyncParams current, SyncParams previous, bool awaited)
        {
            CancellationToken token;
            lock (_lock)
            {
                if (_isSyncRunning)
                {
                    return false;
                }

                _isSyncRunning = true;
                _cancellation = new CancellationTokenSource();
                token = _cancellation.Token;
                App.CancelToken = ManagerApp.CancelToken = ++_lastCancelToken;
            }

            Task sync = Task.Run(() => Run(current, previous, token));
            if (awaited)
            {
                sync.Wait();
            }

            return true;
        }

        private void Run(SyncParams syncParams, SyncParams previous, CancellationToken token)
        {
            try
            {
                if (previous != null)
                {
                    _loggingService.Info($"Sync {Sync(previous, token)} of the previous site {previous.RemoteDatabaseName}");
                    _configurationManager.ResetPreviousZumeroCredentials();
                }

                bool isCurrentSite = syncParams.DatabasePath == _configurationManager.GetCurrentAppPath();
                if (isCurrentSite)
                {
                    // Opening the current site's database creates its missing tables; the first
                    // time message is shown while it holds no synced data.
                    _applicationProperties.SaveProperty("HasNeverBeenSynced", _dataService.HasNeverBeenSynced(), true);
                }

                Notify(app => app.NotifySyncProgress("Preparing"), app => app.NotifySyncProgress("Preparing"));
                int syncId = Sync(syncParams, token);
                _loggingService.Info(isCurrentSite ? _dataService.DescribeSync(syncId) : $"Sync {syncId} of {syncParams.RemoteDatabaseName}");
                IsSyncRunning = false;
                Notify(app => app.NotifySyncCompletedAsync(syncParams), app => app.NotifySyncCompletedAsync(syncParams));
            }
            catch (Exception e)
            {
                _loggingService.Error(e, $"Sync of {syncParams.RemoteDatabaseName} failed");
                IsSyncRunning = false;
                Notify(app => app.NotifySyncFailed(e), app => app.NotifySyncFailed(e));
            }
        }

        /// <summary>
        /// Sends the rows written here since the last sync and takes the server's; returns the
        /// server's number of this sync.
        /// </summary>
        protected abstract int Sync(SyncParams syncParams, CancellationToken token);

        public abstract void RevertLocalChanges();

        /// <summary>
        /// The running sync stops before it changes the local database and reports a failure.
        /// </summary>
        public void Cancel()
        {
            lock (_lock)
            {
                _cancellation?.Cancel();
            }
        }

        public void Cancel(int cancelToken)
        {
            lock (_lock)
            {
                if (cancelToken == _lastCancelToken)
                {
                    _cancellation?.Cancel();
                }
            }
        }

        /// <summary>
        /// Reports to the running application, if any.
        /// </summary>
        private static void Notify(Action<App> toApp, Action<ManagerApp> toManagerApp)
        {
            switch (Application.Current)
            {
                case App app:
                    Device.BeginInvokeOnMainThread(() => toApp(app));
                    break;
                case ManagerApp managerApp:
                    Device.BeginInvokeOnMainThread(() => toManagerApp(managerApp));
                    break;
            }
        }
    }
}
