/*
 * Sync states 0 to 2; InProgress is the default 0.
 */
namespace BrivaVan.Settings
{
    public enum SyncStatus
    {
        InProgress = 0,
        Completed = 1,
        Failed = 2
    }
}
