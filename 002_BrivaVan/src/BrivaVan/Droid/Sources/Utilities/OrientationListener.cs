/*
 * Watches the device's physical angle and turns it into requested orientations for the current
 * activity. While system auto-rotate is off it pins the activity to portrait. While it is on,
 * angles near 90 request reverse landscape and angles near 270 request landscape, but only if the
 * handler's EnableLandScape flag is set; all other angles request portrait. The handler is
 * resolved through DependencyService at construction, and no angles arrive until
 * EnableOrientationListener is called.
 */
using Android.Content.PM;
using BrivaVan.Interfaces;
using Xamarin.Forms;
using Context = Android.Content.Context;
using OrientationEventListener = Android.Views.OrientationEventListener;

namespace BrivaVan.Droid.Sources.Utilities
{
    public class OrientationListener : OrientationEventListener
    {
        private readonly IOrientationHandler _orientationHandler;

        //Landscape left
        private const int LOWER_LANDSCAPE_ANGLE = 80;
        /// <summary>
        /// Both bounds are exclusive, so a reading of 100 requests ReverseLandscape, while 80 or
        /// 120 falls to the portrait branch.
        /// </summary>
        private const int UPPER_LANDSCAPE_ANGLE = 120;

        //Landscape right
        private const int UPPER_REVERSE_LANDSCAPE_ANGLE = 290;
        /// <summary>
        /// A reading of 270 lies inside (260, 290) and requests Landscape. A reading of exactly 260
        /// falls to the portrait branch.
        /// </summary>
        private const int LOWER_REVERSE_LANDSCAPE_ANGLE = 260;

        public OrientationListener(Context context) : base(context) {

            // Resolved once, so the listener keeps using this handler instance and its
            // EnableLandScape flag.
            _orientationHandler = DependencyService.Get<IOrientationHandler>();
        }

        public override void OnOrientationChanged(int orientation)
        {
            // -1 is OrientationEventListener.OrientationUnknown, reported when the device lies
            // roughly flat, so no angle can be used.
            if (orientation == -1)
            {
                return;
            }

            //Rotation is disabled and current orinetation is landscape.
            if (!IsSystemAutoRotationOn())
            {
                // ForcePortrait itself checks auto-rotation and changes nothing while it is off, so
                // the activity is set directly.
                if (MainActivity.CurrentActivity.RequestedOrientation != ScreenOrientation.Portrait)
                {
                    // Written directly rather than through ForcePortrait, which would do nothing
                    // here because auto-rotate is off.
                    MainActivity.CurrentActivity.RequestedOrientation = ScreenOrientation.Portrait;
                }

                return;
            }

            // When no orientation sensor is available, readings are ignored and the requested
            // orientation stays as it is.
            if (CanDetectOrientation())
            {
                if (LOWER_LANDSCAPE_ANGLE < orientation && orientation < UPPER_LANDSCAPE_ANGLE)
                {
                    // Comparing with the current request avoids re-requesting the same orientation
                    // on every sensor event. ForceLandScapeRight then checks auto-rotate again.
                    if(_orientationHandler.EnableLandScape && MainActivity.CurrentActivity.RequestedOrientation != ScreenOrientation.ReverseLandscape)
                    {
                        _orientationHandler.ForceLandScapeRight();
                    }
                }
                else if (LOWER_REVERSE_LANDSCAPE_ANGLE < orientation && orientation < UPPER_REVERSE_LANDSCAPE_ANGLE)
                {
                    if (_orientationHandler.EnableLandScape && MainActivity.CurrentActivity.RequestedOrientation != ScreenOrientation.Landscape)
                    {
                        _orientationHandler.ForceLandScapeLeft();
                    }

                }
                else
                {
                    // Angles outside both bands, such as 0, 45 or 200, land here. This branch
                    // ignores EnableLandScape, so a device tilted back toward upright always
                    // returns to portrait.
                    if (MainActivity.CurrentActivity.RequestedOrientation != ScreenOrientation.Portrait)
                    {
                        _orientationHandler.ForcePortrait();
                    }
                }
                
            }
        }

        /// <summary>
        /// Reads the same AccelerometerRotation setting as OrientationHandler: 1 means on, and any
        /// other value means off.
        /// </summary>
        private bool IsSystemAutoRotationOn()
        {
            if (Android.Provider.Settings.System.GetInt(MainActivity.CurrentActivity.ContentResolver,
                Android.Provider.Settings.System.AccelerometerRotation) != 1)
            {
                return false;
            }

            return true;
        }

        public void EnableOrientationListener()
        {
            // Starts sensor callbacks. OnOrientationChanged is not called before this.
            Enable();
        }
     

    }
}
