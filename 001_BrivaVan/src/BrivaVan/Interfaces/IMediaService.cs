/*
 * Camera contract: a permission check, a photo call returning a filename plus a storage-error
 * flag, and video capture.
 */
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace BrivaVan.Interfaces
{
    public interface IMediaService
    {
        Task<bool> GetCameraPermission();
        Task<(string Filename, bool StorageError)> TakePhoto(StoreCameraMediaOptions options, string directoryName);
        Task<string> TakeVideo();
    }
}
