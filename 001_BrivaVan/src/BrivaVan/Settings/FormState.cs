/*
 * Form lifecycle values 0 to 5, numbered like TourState's same-named members.
 */
namespace BrivaVan.Settings
{
    public enum FormState
    {
        NotStarted = 0,
        Started = 1,
        Paused = 2,
        Resumed = 3,
        Completed = 4,
        Incomplete = 5
    }
}
