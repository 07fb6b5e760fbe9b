using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using BrivaVan.Interfaces;
using BrivaVan.Models;
using BrivaVan.Settings;
using NdefLibrary.Ndef;
using Plugin.Toasts;
using SkiaSharp;

// The device's versions of what 002 registers (MainActivity, AndroidInitializer): they print what
// the phone would do.
namespace BrivaVan.Host
{
    /// <summary>The orientation the app asks for; auto-rotate is on, so every request is taken.</summary>
    public sealed class HostOrientationHandler : IOrientationHandler
    {
        private CurrentOrientation _requested = CurrentOrientation.Portrait;

        public bool EnableLandScape { get; set; }

        public void ForceLandScapeLeft() => Request(CurrentOrientation.LandScapeLeft);
        public void ForceLandScapeRight() => Request(CurrentOrientation.LandScapeRight);
        public void ForcePortrait() => Request(CurrentOrientation.Portrait);
        public CurrentOrientation GetRequestedOrientation() => _requested;

        private void Request(CurrentOrientation orientation)
        {
            _requested = orientation;
            Console.WriteLine($"[device] screen orientation: {orientation}");
        }
    }

    public sealed class HostKeyboardHelper : IKeyboardHelper
    {
        public void HideKeyboard() => Console.WriteLine("[device] keyboard hidden");
    }

    /// <summary>The app's own toasts; they go by themselves after the duration (ms).</summary>
    public sealed class HostToastGenerator : IToastGenerator
    {
        public void ShowToast(string message, int duration) => Console.WriteLine($"[toast] {message}  ({duration} ms)");
    }

    public sealed class HostNotificationPlayer : INotificationPlayer
    {
        public bool PlayNotification()
        {
            Console.WriteLine("[device] vibrates 500 ms and beeps");
            return true;
        }
    }

    /// <summary>
    /// The toasts of Plugin.Toasts: `answer tap` taps a clickable one, otherwise it goes away
    /// untapped after its duration.
    /// </summary>
    public sealed class HostToastNotificator : IToastNotificator
    {
        private readonly DialogStack _dialogs;
        public HostToastNotificator(DialogStack dialogs) => _dialogs = dialogs;

        public Task<bool> Notify(ToastNotificationType type, string title, string description, TimeSpan duration, object context = null, bool clickable = true)
        {
            var tapped = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            var text = string.IsNullOrEmpty(title) ? $"{type}: {description}" : $"{type}: {title} | {description}";
            var toast = _dialogs.Open("toast", text, clickable ? new[] { "tap" } : new string[0], null, false, _ => tapped.TrySetResult(true));
            // Untapped, also when a new start of the device has taken it off the screen.
            Task.Delay(duration).ContinueWith(_ => _dialogs.Close(toast) | tapped.TrySetResult(false));
            return tapped.Task;
        }
    }

    /// <summary>
    /// The NFC reader. A tag (`scan nfc ID`) reaches the app only while it is in front, as
    /// Android's foreground dispatch does: read, its serial id is the scanned code; in write mode
    /// it gets the message given to WriteTag (else its serial id) and CloseWriteTag reports it.
    /// </summary>
    public sealed class HostNfcScannerService : INfcScannerService
    {
        private NdefMessage _toWrite;
        public event EventHandler CancelTag;
        public event EventHandler<NfcTag> NewTag;
        public event EventHandler<NfcTag> TagConnected;
        public event EventHandler<NfcTag> CloseWriteTag;
        public bool IsAvailable => true;
        public bool IsEnable => true;

        public bool IsWrite { get; set; }

        /// <summary>True while the app is in front.</summary>
        public bool IsDispatching { get; set; }

        public int WriteTag(NdefMessage message)
        {
            _toWrite = message;
            return 0;
        }

        public ObservableCollection<string> ReadNdefMessage(NdefMessage message) =>
            new ObservableCollection<string>(message.Select(r => Encoding.UTF8.GetString(r.Payload ?? new byte[0])));

        public void ScaniOS() => Console.WriteLine("[nfc] the reader is always on: scan nfc ID");

        public void Scan(string id)
        {
            if (!IsDispatching)
            {
                Console.WriteLine("[nfc] the app is in the background; the tag is not read");
                return;
            }
            var tag = new NfcTag { Id = Encoding.UTF8.GetBytes(id), scannedCode = id, IsReadFromSerialId = true, IsConnected = true, IsWriteable = true, IsNdefSupported = true };
            if (!IsWrite)
            {
                NewTag?.Invoke(this, tag);
                return;
            }
            tag.NdefMessage = _toWrite ?? new NdefMessage { new NdefRecord { Type = Encoding.ASCII.GetBytes("T"), Payload = tag.Id } };
            _toWrite = null;
            Console.WriteLine($"[nfc] tag {id} written");
            CloseWriteTag?.Invoke(this, tag);
        }
    }

    /// <summary>
    /// The phone's system: not rooted, no mock locations (positions come from `gps`), the app's
    /// version is the BrivaVan assembly's.
    /// </summary>
    public sealed class HostOperatingSystemMethods : IOperatingSystemMethods
    {
        /// <summary>As Android kills the app's process: the host ends at once, without the sleep handler.</summary>
        public void CloseApp()
        {
            Console.WriteLine("[device] the app closes itself");
            Environment.Exit(0);
        }

        public bool IsMockLocationEnabled() => false;
        public bool IsMockLocationOn() => false;
        public bool IsDeviceRooted() => false;
        public string GetVersionName() => typeof(App).Assembly.GetName().Version.ToString(3);
        public Func<object> GetSelfieOverlay() => null;
        public Func<object> GetIdBadgeOverlay() => null;
    }

    /// <summary>This machine, reporting itself as Android as the platform does.</summary>
    public sealed class HostDeviceInfo : IDeviceInfo
    {
        public string GetModel() => Environment.MachineName;
        public string GetManufacturer() => "BrivaVan.Host";
        public string GetOsVersion() => Environment.OSVersion.Version.ToString();
        public string GetOsName() => "Android";
        public string GetSystemVersion() => Environment.OSVersion.Version.Major.ToString();
    }

    /// <summary>
    /// As on Android: the longer side is scaled to its bound, the other keeps the aspect ratio;
    /// the result is a PNG.
    /// </summary>
    public sealed class HostImageResizer : IImageResizer
    {
        public Task<byte[]> ResizeImage(byte[] imageData, float width, float height)
        {
            using var original = SKBitmap.Decode(imageData);
            var portrait = original.Height > original.Width;
            var newWidth = portrait ? original.Width / (original.Height / height) : width;
            var newHeight = portrait ? height : original.Height / (original.Width / width);
            using var resized = original.Resize(new SKImageInfo((int)newWidth, (int)newHeight), SKFilterQuality.High);
            using var image = SKImage.FromBitmap(resized);
            using var png = image.Encode(SKEncodedImageFormat.Png, 100);
            return Task.FromResult(png.ToArray());
        }
    }
}
