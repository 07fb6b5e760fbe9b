// Stand-in for Xam.Plugin.Geolocator (ListenerSettings).
namespace Plugin.Geolocator.Abstractions
{
    /// <summary>
    /// Platform settings for listening; none apply here.
    /// </summary>
    public class ListenerSettings
    {
    }
}
