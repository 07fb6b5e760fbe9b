/*
 * Incident conditions 0 to 2; ExistingOne is the default 0.
 */
namespace BrivaVan.Settings
{
    public enum IncidentCondition
    {
        ExistingOne = 0,
        Existing = 1,
        New = 2
    }
}
