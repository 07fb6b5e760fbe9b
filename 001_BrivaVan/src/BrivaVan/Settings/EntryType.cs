/*
 * Entry kinds numbered 0 to 7, with None as 0, the default.
 */
namespace BrivaVan.Settings
{
    public enum EntryType
    {
        None = 0,
        Incident = 1,
        Tour = 2,
        Form = 3,
        Briefing = 4,
        Heartbeat = 5,
        TimeLinkRecord = 6,
        SOS = 7
    }
}
