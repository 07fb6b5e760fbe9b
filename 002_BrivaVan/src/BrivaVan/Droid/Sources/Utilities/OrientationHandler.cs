/*
 * Lets shared code request portrait or either landscape orientation for the current activity and
 * read back which one was requested. Each Force method acts only while the system auto-rotate
 * setting is on; otherwise the request is ignored. EnableLandScape is only stored here, and
 * OrientationListener reads it to decide whether landscape angles are acted on.
 */
using Android.Content;
using Android.Views;
using NLog;
using BrivaVan.Interfaces;
using BrivaVan.Settings;

namespace BrivaVan.Droid.Sources.Utilities
{
    public class OrientationHandler : IOrientationHandler
    {
        public bool EnableLandScape { get; set; }

        public void ForceLandScapeLeft()
        {
            if (IsRotationEnable())
            {
                MainActivity.CurrentActivity.RequestedOrientation = Android.Content.PM.ScreenOrientation.Landscape;
            }
        }

        public void ForceLandScapeRight()
        {
            if (IsRotationEnable())
            {
                MainActivity.CurrentActivity.RequestedOrientation = Android.Content.PM.ScreenOrientation.ReverseLandscape;
            }
        }

        public CurrentOrientation GetRequestedOrientation()
        {
            // Reads the requested orientation, not the sensed one. Any value other than the two
            // landscape ones, such as unspecified or sensor modes, is reported as Portrait.
            switch (MainActivity.CurrentActivity.RequestedOrientation)
            {
                case Android.Content.PM.ScreenOrientation.Landscape:
                    return CurrentOrientation.LandScapeLeft;
                case Android.Content.PM.ScreenOrientation.ReverseLandscape:
                    return CurrentOrientation.LandScapeRight;
                default:
                    return CurrentOrientation.Portrait;
            }
        }

        public void ForcePortrait()
        {
            if (IsRotationEnable())
            {
                MainActivity.CurrentActivity.RequestedOrientation = Android.Content.PM.ScreenOrientation.Portrait;
            }
        }

        private bool IsRotationEnable()
        {
            // AccelerometerRotation is 1 when the user has auto-rotate on. Any other value counts
            // as disabled.
            if (Android.Provider.Settings.System.GetInt(MainActivity.CurrentActivity.ContentResolver,
                Android.Provider.Settings.System.AccelerometerRotation) != 1)
            {
                return false;
            }

            return true;
        }
    }
}
