// Stand-in for Xam.Plugin.Geolocator (Position).
namespace Plugin.Geolocator.Abstractions
{
    /// <summary>
    /// A point on the earth, in degrees.
    /// </summary>
    public class Position
    {
        public double Latitude { get; set; }

        public double Longitude { get; set; }
    }
}
