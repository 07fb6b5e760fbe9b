/*
 * Service kinds 0 to 6; Incident is the default 0.
 */
namespace BrivaVan.Settings
{
    public enum ServiceType
    {
        Incident = 0,
        Tour = 1,
        Calls = 2,
        Form = 3,
        Briefing = 4,
        Search = 5,
        Audit = 6
    }
}
