/*
 * Lifecycle points are numbered from 1, so the default value 0 is unnamed.
 */
namespace BrivaVan.Settings
{
    public enum AppLifeCycleState
    {
        OnStart = 1,
        OnResume = 2
    }
}
