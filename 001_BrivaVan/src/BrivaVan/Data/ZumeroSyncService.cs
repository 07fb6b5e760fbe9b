using System.Threading;
using BrivaVan.Interfaces;
using BrivaVan.Models;
using Zumero;

namespace BrivaVan.Data
{
    /// <summary>
    /// Syncs the site database with the Zumero client: the file is not encrypted, and the site's
    /// Zumero user signs in to its database on the server with the default scheme.
    /// </summary>
    public class ZumeroSyncService : BaseSyncService
    {
        public ZumeroSyncService(IConfigurationManager configurationManager, IDependencyServiceWrapper dependencyService, ILoggingService loggingService, IApplicationProperties applicationProperties)
            : base(configurationManager, dependencyService, loggingService, applicationProperties)
        {
        }

        protected override int Sync(SyncParams syncParams, CancellationToken token)
        {
            return ZumeroClient.Sync(syncParams.DatabasePath, null, syncParams.ServerUrl, syncParams.RemoteDatabaseName, null, syncParams.Username, syncParams.Password, token);
        }

        /// <summary>
        /// Drops what the current site's database holds that has not been synced yet.
        /// </summary>
        public override void RevertLocalChanges()
        {
            ZumeroClient.RevertLocalChanges(_configurationManager.GetCurrentAppPath(), null);
        }
    }
}
