/*
 * Waiting aliases NotStarted, so both are 0, the default.
 */
namespace BrivaVan.Settings
{
    public enum TourState
    {
        NotStarted = 0,
        Started = 1,
        Paused = 2,
        Resumed = 3,
        Completed = 4,
        Incomplete = 5,
        Waiting = NotStarted
    }
}
