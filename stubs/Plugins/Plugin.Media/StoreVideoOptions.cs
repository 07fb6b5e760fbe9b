// Stand-in for Xam.Plugin.Media (StoreVideoOptions).
namespace Plugin.Media.Abstractions
{
    /// <summary>
    /// How a video is recorded and stored.
    /// </summary>
    public class StoreVideoOptions : StoreMediaOptions
    {
        public VideoQuality Quality { get; set; }
    }
}
