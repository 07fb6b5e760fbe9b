// Stand-in for Xam.Plugin.Media (MediaFile).
using System;

namespace Plugin.Media.Abstractions
{
    /// <summary>
    /// A photo or video the camera stored.
    /// </summary>
    public class MediaFile : IDisposable
    {
        public MediaFile(string path)
        {
            Path = path;
        }

        /// <summary>
        /// Full path of the stored file.
        /// </summary>
        public string Path { get; }

        public void Dispose()
        {
        }
    }
}
