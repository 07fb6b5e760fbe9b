// Stand-in for Xam.Plugin.Geolocator (CrossGeolocator.Current).
using Plugin.Geolocator.Abstractions;

namespace Plugin.Geolocator
{
    /// <summary>
    /// Holds the geolocator in use; a platform may set its own.
    /// </summary>
    public static class CrossGeolocator
    {
        public static IGeolocator Current { get; set; } = new GeolocatorImplementation();
    }
}
