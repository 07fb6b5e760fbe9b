/*
 * Signals a notification by vibrating the device briefly and then playing the bundled login_beep
 * sound. If vibration throws, the exception is logged and the sound still plays. Whenever the
 * method returns, it returns true.
 */
using System;
using System.IO;
using NLog;
using BrivaVan.Interfaces;
using BrivaVan.Models.Phone;
using Uri = Android.Net.Uri;

namespace BrivaVan.Droid.Sources.Utilities
{
    public class NotificationPlayer : INotificationPlayer
    {
        private Android.Media.MediaPlayer _mediaPlayer;

        //Vibrate milliseconds
        private const long _time = 500;

        //Vibrator amplitudes - 1-255, or DEFAULT_AMPLITUDE. Amplitude must be between 1 and 255 inclusive (or DEFAULT_AMPLITUDE)
        private const int _amp = 50;

        public bool PlayNotification()
        {
            try
            {
                var vibrator = (Android.OS.Vibrator)MainActivity.CurrentActivity.GetSystemService(Android.Content.Context.VibratorService);
                // One pulse of 500 ms at amplitude 50 on the 1–255 scale.
                vibrator.Vibrate(Android.OS.VibrationEffect.CreateOneShot(_time, _amp));

            }
            catch(Exception ex)
            {
                var log = LogManager.GetCurrentClassLogger();
                log.Trace("Vibration not working! -" + ex.Message);
                log.Debug("Vibration not working! -" + ex.Message);
            }

            // Create returns null when the player cannot be prepared, hence the check. Each call
            // replaces the field with a new player.
            _mediaPlayer = Android.Media.MediaPlayer.Create(MainActivity.CurrentActivity.ApplicationContext, Resource.Raw.login_beep);

            if(_mediaPlayer != null)
            {
                _mediaPlayer.Start();
            }

            return true;

        }

    }
}
