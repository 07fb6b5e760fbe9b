/*
 * Builds Plugin.Media StoreCameraMediaOptions for each kind of capture: a front-camera selfie,
 * rear-camera ID badge and general photos, and two bare test captures. All of them keep full-size
 * photos in an app directory ('temp' or 'sample') rather than the device album, and differ only in
 * default camera, overlay and file name.
 */
using System;
using System.Globalization;
using Plugin.Media.Abstractions;
using BrivaVan.Interfaces;
using BrivaVan.Settings;

namespace BrivaVan.Services
{
    public class CameraOptionsService : ICameraOptionsService
    {
        /// <summary>
        /// Supplies the overlay factories; each is assigned as a method group, so the overlay is
        /// built when the media plugin invokes it, not when these options are created.
        /// </summary>
        public readonly IOperatingSystemMethods _operatingSystemMethods;

        public CameraOptionsService(IOperatingSystemMethods operatingSystemMethods)
        {
            _operatingSystemMethods = operatingSystemMethods;
        }
        /// <summary>
        /// filename comes from the caller, for instance from
        /// FilenameGenerationService.GetSelfieFilename.
        /// </summary>
        public StoreCameraMediaOptions GetSelfieSettings(string filename)
        {
            var selfieSettings = new StoreCameraMediaOptions
            {
                Directory = "temp",
                Name = filename,
                SaveToAlbum = false,
                DefaultCamera = CameraDevice.Front,
                OverlayViewProvider = _operatingSystemMethods.GetSelfieOverlay,
                PhotoSize = PhotoSize.Full
            };
            return selfieSettings;
        }

        public StoreCameraMediaOptions GetIdBadgeSettings(string filename)
        {
            var idBadgeSettings = new StoreCameraMediaOptions
            {
                Directory = "temp",
                Name = filename,
                SaveToAlbum = false,
                DefaultCamera = CameraDevice.Rear,
                OverlayViewProvider = _operatingSystemMethods.GetIdBadgeOverlay,
                PhotoSize = PhotoSize.Full
            };
            return idBadgeSettings;
        }

        /// <summary>
        /// Same camera and overlay as the ID badge settings, so general photos show the ID badge
        /// overlay too.
        /// </summary>
        public StoreCameraMediaOptions GetPhotosSettings(string filename)
        {
            var photoSettings = new StoreCameraMediaOptions
            {
                Directory = "temp",
                Name = filename,
                SaveToAlbum = false,
                DefaultCamera = CameraDevice.Rear,
                OverlayViewProvider = _operatingSystemMethods.GetIdBadgeOverlay,
                PhotoSize = PhotoSize.Full
            };

            return photoSettings;
        }
        /// <summary>
        /// The name holds DateTime.Now as a culture-invariant timestamp, so it contains only
        /// characters that are valid in a file name.
        /// </summary>
        public StoreCameraMediaOptions GetSimpleFrontCameraSettings()
        {
            // No overlay provider is set, and the name is generated here rather than passed in.
            var selfieSettings = new StoreCameraMediaOptions
            {
                Directory = "sample",
                Name = $"test-{DateTime.Now.ToString("yyyyMMdd-HHmmss", CultureInfo.InvariantCulture)}.jpg",
                SaveToAlbum = false,
                DefaultCamera = CameraDevice.Front,
                OverlayViewProvider = null,
                PhotoSize = PhotoSize.Full
            };
            return selfieSettings;
        }

        public StoreCameraMediaOptions GetSimpleRearCameraSettings()
        {
            // Rear-camera counterpart of GetSimpleFrontCameraSettings, with the same 'sample'
            // directory and timestamped name pattern.
            var selfieSettings = new StoreCameraMediaOptions
            {
                Directory = "sample",
                Name = $"test-{DateTime.Now.ToString("yyyyMMdd-HHmmss", CultureInfo.InvariantCulture)}.jpg",
                SaveToAlbum = false,
                DefaultCamera = CameraDevice.Rear,
                OverlayViewProvider = null,
                PhotoSize = PhotoSize.Full
            };
            return selfieSettings;
        }
    }
}
