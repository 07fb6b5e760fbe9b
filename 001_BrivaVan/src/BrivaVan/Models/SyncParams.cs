namespace BrivaVan.Models
{
    /// <summary>
    /// What a sync of the site database needs: the local file, the sync server and the site's
    /// credentials. Built by BaseSyncService.GetSyncParams from the configuration and handed back
    /// with SyncCompleted.
    /// </summary>
    public class SyncParams
    {
        /// <summary>
        /// Full path of the local site database, e.g. ".../&lt;ZumeroUser&gt;.db3".
        /// </summary>
        public string DatabasePath { get; set; }

        /// <summary>
        /// Sync server (Config.ZumeroUrl).
        /// </summary>
        public string ServerUrl { get; set; }

        /// <summary>
        /// Name of the site database on the server; the site's user name.
        /// </summary>
        public string RemoteDatabaseName { get; set; }

        public string Username { get; set; }

        public string Password { get; set; }
    }
}
