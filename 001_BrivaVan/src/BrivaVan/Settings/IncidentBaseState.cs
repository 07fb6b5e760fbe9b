/*
 * Incident base states 0 to 3; Started is the default 0.
 */
namespace BrivaVan.Settings
{
    public enum IncidentBaseState
    {
        Started = 0,
        InProgress = 1,
        Completed = 2,
        Cancelled = 3
    }
}
