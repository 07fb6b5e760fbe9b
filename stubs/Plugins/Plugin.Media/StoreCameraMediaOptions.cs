// Stand-in for Xam.Plugin.Media (StoreCameraMediaOptions).
using System;

namespace Plugin.Media.Abstractions
{
    /// <summary>
    /// How a photo is taken and stored.
    /// </summary>
    public class StoreCameraMediaOptions : StoreMediaOptions
    {
        public CameraDevice DefaultCamera { get; set; }

        public PhotoSize PhotoSize { get; set; }

        /// <summary>
        /// Gives the platform view drawn over the camera preview.
        /// </summary>
        public Func<object> OverlayViewProvider { get; set; }
    }
}
