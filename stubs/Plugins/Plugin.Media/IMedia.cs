// Stand-in for Xam.Plugin.Media (IMedia).
using System.Threading.Tasks;

namespace Plugin.Media.Abstractions
{
    /// <summary>
    /// The device camera.
    /// </summary>
    public interface IMedia
    {
        Task<bool> Initialize();

        bool IsCameraAvailable { get; }

        bool IsTakePhotoSupported { get; }

        bool IsTakeVideoSupported { get; }

        /// <summary>
        /// Takes a photo and stores it as the options say; null when the user cancels.
        /// </summary>
        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);

        /// <summary>
        /// Records a video and stores it as the options say; null when the user cancels.
        /// </summary>
        Task<MediaFile> TakeVideoAsync(StoreVideoOptions options);
    }
}
