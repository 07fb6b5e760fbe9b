// Stand-in for Xam.Plugin.Media (CrossMedia.Current).
using Plugin.Media.Abstractions;

namespace Plugin.Media
{
    /// <summary>
    /// Holds the camera service in use; a platform may set its own.
    /// </summary>
    public static class CrossMedia
    {
        public static IMedia Current { get; set; } = new MediaImplementation();
    }
}
