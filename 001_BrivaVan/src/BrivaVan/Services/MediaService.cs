/*
 * Captures photos and videos through the Media plugin, checking camera and storage access first
 * and reporting problems with translated alerts. TakePhoto gets storage permission, takes the
 * photo, has GetResizedPhoto shrink it and write it into a named local-storage folder, and then
 * deletes the plugin's own full-size file. A shared tapped flag makes TakePhoto return at once
 * while a capture is under way, and a finally block clears it. GetCameraPermission checks an
 * already granted camera permission and device support without capturing anything. Each capture
 * method initialises the plugin before reading its capability flags.
 */
using System;
using System.Threading.Tasks;
using Plugin.Media;
using Plugin.Media.Abstractions;
using BrivaVan.Interfaces;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using PCLStorage;
using BrivaVan.Utilities;
using BrivaVan.Models;
using Xamarin.Forms;

namespace BrivaVan.Services
{
    public class MediaService : IMediaService
    {
        private readonly IAlertService _alertService;
        private readonly IOperatingSystemMethods _operatingSystemMethods;
        private readonly IImageResizer _imageResizer;
        private readonly IFileConverter _fileConverter;
        private readonly ILoggingService _loggingService;
        private readonly ITranslator _translator;
        private readonly IActivityIndicatorService _activityIndicatorService;
        private readonly IXamarinFormsDeviceWrapper _device;
        private readonly IPermissionHelper _permissionHelper;
        /// <summary>
        /// Set while TakePhoto is capturing, so a second call during that capture returns an empty
        /// name with no storage error. TakeVideo also returns an empty string while it is set.
        /// </summary>
        private bool tapped;

        public MediaService(IAlertService alertService, IOperatingSystemMethods operatingSystemMethods, IImageResizer imageResizer,
            IFileConverter fileConverter, ILoggingService loggingService, ITranslator translator, IActivityIndicatorService activityIndicatorService
            , IXamarinFormsDeviceWrapper device, IPermissionHelper permissionHelper)
        {
            _alertService = alertService;
            _operatingSystemMethods = operatingSystemMethods;
            _imageResizer = imageResizer;
            _fileConverter = fileConverter;
            _loggingService = loggingService;
            _translator = translator;
            _activityIndicatorService = activityIndicatorService;
            _device = device;
            _permissionHelper = permissionHelper;
        }

        /// <summary>
        /// Returns true only when the camera permission is already granted and, after the plugin is
        /// initialised, the device reports both a camera and photo support. A granted permission on
        /// a device with no usable camera still gives false.
        /// </summary>
        public async Task<bool> GetCameraPermission()
        {
            bool isGranted = await _permissionHelper.IsPermissionGranted(Permission.Camera);
            if (isGranted)
            {
                await CrossMedia.Current.Initialize();
                if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                {
                    isGranted = false;
                }
            }
            return isGranted;
        }

        /// <summary>
        /// Returns the saved photo's path or an empty string. StorageError is true when the camera
        /// or storage is unavailable, permission is refused or the capture returns no file. It is
        /// false when options is null, a capture is already running, or an exception was caught and
        /// alerted.
        /// </summary>
        public async Task<(string Filename, bool StorageError)> TakePhoto(StoreCameraMediaOptions options, string directoryName)
        {
            await CrossMedia.Current.Initialize();
            // A null options or a capture already in progress ends the call quietly, with no
            // alert.
            if (options == null || tapped)
            {
                return (string.Empty, false);
            }

            if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
            {
                await _alertService.DisplayAlertWithTitle(_translator.GetValue("CheckCameraPermission"));
                return (string.Empty, true);
            }

            // Storage permission is checked before tapped is set, so a refusal leaves the flag
            // clear.
            var permissionCheck = await GetStoragePermission();
            if (permissionCheck != PermissionStatus.Granted)
            {
                await _alertService.DisplayAlertWithTitle(_translator.GetValue("CheckStoragePermission"));
                return (string.Empty, true);
            }

            tapped = true;
            IFile file = null;

            try
            {
                // The loading indicator is shown only on Android, but the finally block hides it
                // on every platform.
                if (_device.RuntimePlatform == _device.Android)
                {
                    _activityIndicatorService.ShowLoading(true, "Loading");
                }

                // The using block disposes the plugin's media file after the resized copy is
                // written and the original deleted. A null result means no photo came back.
                using (MediaFile mediaFile = await CrossMedia.Current.TakePhotoAsync(options))
                {
                    if (mediaFile == null)
                    {
                        return (string.Empty, true);
                    }
                    file = await GetResizedPhoto(mediaFile, options, directoryName);
                    // Removes the plugin's full-size capture so only the resized copy in
                    // directoryName remains. This is skipped if resizing or saving throws.
                    await PclStorageHelper.DeleteFileAsync(mediaFile.Path);
                }
            }
            catch (Exception ex)
            {
                // A failure in capture, resizing or saving shows the camera alert, logs the
                // message as a warning and logs the stack trace at debug level. The call then
                // returns an empty name with StorageError false.
                await _alertService.DisplayAlertWithTitle(_translator.GetValue("CheckCameraPermission"));
                _loggingService.Warn("Take Photo Exception : " + ex.Message);
                _loggingService.Debug("Take Photo Exception : " + ex.StackTrace);
            }
            finally
            {
                // Runs on every exit from the try, including the early return for a null media
                // file, so a later capture is not blocked.
                tapped = false;
                _activityIndicatorService.ShowLoading(false, null);              
            }

            if (file == null)
            {
                return (string.Empty, false);
            }
            return (file.Path, false);
        }

        /// <summary>
        /// Requests storage permission only when it is not already granted. If the request result
        /// has no Storage entry, the first status is kept. If the request throws, an error alert
        /// with code 999 is shown and the first status is returned.
        /// </summary>
        private async Task<PermissionStatus> GetStoragePermission()
        {
            PermissionStatus status = CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage).Result;
            if (status != PermissionStatus.Granted)
            {
                try
                {
                    var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Storage);
                    if (results.ContainsKey(Permission.Storage))
                    {
                        status = results[Permission.Storage];
                    }

                }
                catch (Exception ex)
                {
                    OperationDetail errorInfo = new OperationDetail(999, ex, "");
                    await _alertService.DisplayAlertUsingErrorInfo(errorInfo);
                }
            }
            return status;
        }

        /// <summary>
        /// Reads the captured file into bytes and resizes them with 600 by 600 passed to the
        /// resizer. It then writes them into directoryName under local storage, creating the folder
        /// if absent and replacing any file named options.Name. TakePhoto returns the Path of the
        /// file this method returns.
        /// </summary>
        private async Task<IFile> GetResizedPhoto(MediaFile mediaFile, StoreCameraMediaOptions options, string directoryName)
        {
            var imageBytes = await _fileConverter.FileToByteArrayAsync(mediaFile.Path);
            var resizedImage = await _imageResizer.ResizeImage(imageBytes, 600f, 600f);
            IFile file = await (await FileSystem.Current.LocalStorage.CreateFolderAsync(directoryName, CreationCollisionOption.OpenIfExists)).CreateFileAsync($"{options.Name}", CreationCollisionOption.ReplaceExisting);
            using (var stream = await file.OpenAsync(PCLStorage.FileAccess.ReadAndWrite))
            {
                stream.Write(resizedImage, 0, resizedImage.Length);
            }
            return file;
        }

        /// <summary>
        /// Records a medium-quality video saved to the album under DefaultVideos with a timestamped
        /// name, shows an alert with its path and returns that path. It returns an empty string
        /// while tapped is set, when no camera or video support exists, or when recording fails or
        /// returns nothing.
        /// </summary>
        public async Task<string> TakeVideo()
        {
            if (tapped)
            {
                return string.Empty;
            }
            tapped = false;
            await CrossMedia.Current.Initialize();
            if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakeVideoSupported)
            {
                await _alertService.DisplayAlertWithTitle(_translator.GetValue("NoCameraAvailable"));
                return string.Empty;
            }
            MediaFile file = null;
            try {
                file = await CrossMedia.Current.TakeVideoAsync(new StoreVideoOptions()
                {
                    Directory = "DefaultVideos",
                    Name = $"test-{ DateTime.Now:yyyyMMdd-HHmmss}.mp4",
                    SaveToAlbum = true,
                    Quality = VideoQuality.Medium,
                });
            }
            catch (Exception ex)
            {
                // Recording errors are only logged, with no alert, and lead to the empty-string
                // return below.
                _loggingService.Warn("Take Video Exception : " + ex.Message);
                _loggingService.Debug("Take Video Exception : " + ex.StackTrace);
            }
            tapped = false;
            if (file == null)
            {
                return string.Empty;
            }           
            await _alertService.DisplayAlertWithTitle("File Location : " + file.Path);
            return file.Path;

        }
    }
}
