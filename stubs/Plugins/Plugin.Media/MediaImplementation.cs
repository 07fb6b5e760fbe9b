// Stand-in for Xam.Plugin.Media (the default implementation).
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media
{
    /// <summary>
    /// A camera that is absent until <see cref="IsCameraAvailable"/> is set. A photo is the
    /// picture file given in <see cref="NextPhotoPath"/>, copied to Directory/Name under
    /// <see cref="MediaFolder"/>; with none given the capture counts as cancelled. A video is
    /// the file given the same way.
    /// </summary>
    public class MediaImplementation : IMedia
    {
        public bool IsCameraAvailable { get; set; }

        public bool IsTakePhotoSupported => IsCameraAvailable;

        public bool IsTakeVideoSupported => IsCameraAvailable;

        /// <summary>
        /// Folder the captures are stored under.
        /// </summary>
        public string MediaFolder { get; set; } = Path.Combine(Path.GetTempPath(), "Pictures");

        /// <summary>
        /// The file the next photo or video returns; used once.
        /// </summary>
        public string NextPhotoPath { get; set; }

        public Task<bool> Initialize() => Task.FromResult(true);

        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options) => Capture(options);

        public Task<MediaFile> TakeVideoAsync(StoreVideoOptions options) => Capture(options);

        private Task<MediaFile> Capture(StoreMediaOptions options)
        {
            var source = NextPhotoPath;
            NextPhotoPath = null;
            if (!IsCameraAvailable || source == null)
            {
                return Task.FromResult<MediaFile>(null);
            }
            var folder = Path.Combine(MediaFolder, options.Directory ?? string.Empty);
            Directory.CreateDirectory(folder);
            var name = string.IsNullOrEmpty(options.Name) ? Path.GetFileName(source) : options.Name;
            var target = Path.Combine(folder, name);
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Copy(source, target, true);
            return Task.FromResult(new MediaFile(target));
        }
    }
}
