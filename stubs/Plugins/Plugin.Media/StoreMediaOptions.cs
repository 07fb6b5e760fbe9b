// Stand-in for Xam.Plugin.Media (StoreMediaOptions).
namespace Plugin.Media.Abstractions
{
    /// <summary>
    /// Where a capture is stored: the folder and file name under the media folder.
    /// </summary>
    public class StoreMediaOptions
    {
        public string Directory { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Also put a copy in the device's album.
        /// </summary>
        public bool SaveToAlbum { get; set; }
    }
}
