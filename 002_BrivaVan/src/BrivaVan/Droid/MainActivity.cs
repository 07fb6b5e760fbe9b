/*
 * Boots the Android side of a Xamarin.Forms app built on Prism and keeps platform features tied to
 * the activity lifecycle. OnCreate sets up plugins, dependency services, the database path, NFC
 * and the App instance, in that order. Configuration reading for analytics and the status bar
 * depends on the Prism container that exists only after LoadApplication. NFC foreground dispatch
 * is switched on in OnResume and off in OnPause, and scanned tags arrive through OnNewIntent to
 * the NFC scanner service. AndroidInitializer supplies the Android implementations that Prism
 * registers when the App is built.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Nfc;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Shared.Sources.Utilities;
using Android.Shared.Services;
using Android.Views;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Plugin.CurrentActivity;
using Plugin.Permissions;
using Plugin.Toasts;
using Prism;
using Prism.Ioc;
using Prism.Unity;
using System.IO;
using Acr.UserDialogs;
using BrivaVan.Data;
using BrivaVan.Droid.Sources.CustomRenderers;
using BrivaVan.Droid.Sources.Utilities;
using BrivaVan.Interfaces;
using BrivaVan.Models.Config;
using Toasts.Forms.Plugin.Droid;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using ZXing.Net.Mobile.Android;
using ZXing.Net.Mobile.Forms.Android;

namespace BrivaVan.Droid
{
    [Activity(Label = "BrivaVan", Icon = "@drawable/ic_launcher", MainLauncher = false, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class MainActivity : FormsAppCompatActivity
    {
        /// <summary>
        /// Gets the current activity.
        /// </summary>
        /// <value>The current activity.</value>
        public static MainActivity CurrentActivity { get; private set; }

        /// <summary>
        /// Null when the device has no NFC hardware; every NFC call below checks for that.
        /// </summary>
        public NfcAdapter _NfcAdapter;

        /// <summary>
        /// Null if the resolved INfcScannerService is not this concrete type, because the 'as' cast
        /// yields null and OnNewIntent then skips it.
        /// </summary>
        public NfcScannerService _nfcScannerService;

        protected override void OnCreate(Bundle bundle)
        {
            // Layout resources must be assigned before base.OnCreate, which inflates the tab bar
            // and toolbar.
            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;

            base.OnCreate(bundle);
            CurrentActivity = this;

            Rg.Plugins.Popup.Popup.Init(this, bundle);
            // Forms.Init must run before DependencyService registrations and LoadApplication
            // below.
            Forms.Init(this, bundle);
            ZXing.Net.Mobile.Forms.Android.Platform.Init();

            DependencyService.Register<ToastNotificatorImplementation>();
            DependencyService.Register<IOrientationHandler, OrientationHandler>();
            DependencyService.Register<IKeyboardHelper, KeyboardHelper>();
            DependencyService.Register<IToastGenerator, ToastGenerator>();
            DependencyService.Register<INotificationPlayer, NotificationPlayer>();

            ToastNotificatorImplementation.Init(this, new CustomNotificationRenderer());
            UserDialogs.Init(this);
            
            App.DefaultDatabasePath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "data.db3");

            var myNfcService = (NfcManager)Android.App.Application.Context.GetSystemService(Android.App.Application.NfcService);
            _NfcAdapter = myNfcService.DefaultAdapter;

            _nfcScannerService = DependencyService.Get<INfcScannerService>() as NfcScannerService;

            new OrientationListener(this).Enable();

            // Builds the App with the Android registrations; everything after this line can
            // resolve services from the Prism container.
            LoadApplication(new App(new AndroidInitializer()));

            ChangeStatusBarColorToThemeMainColor();
            Plugin.CurrentActivity.CrossCurrentActivity.Current.Init(this, bundle);

            // Runs last because it resolves configuration from the container created by
            // LoadApplication.
            InitialSetupForAppCenter();
        }

        void InitialSetupForAppCenter()
        {
            AppCenter.Start("{app-center-secret}",
                                  typeof(Analytics), typeof(Crashes));
            // Null-conditional access leaves configurationManager null if the current application
            // is not an App or has no container.
            var configurationManager = (Xamarin.Forms.Application.Current as App)?.Container?.Resolve<IConfigurationManager>();
            if (configurationManager?.Config?.InstanceId != null)
            {
                AppCenter.SetUserId(configurationManager.Config.InstanceId.ToString());
            }
            else
            {
                // When no instance id is available, an empty user id is set instead.
                AppCenter.SetUserId(string.Empty);
            }
        }

        void ChangeStatusBarColorToThemeMainColor()
        {
            //Change statusbar color
            if ((int)global::Android.OS.Build.VERSION.SdkInt >= 21)
            {
                Window window = this.Window;
                window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
                if (Xamarin.Forms.Application.Current is PrismApplication app)
                {
                    var configurationManager = app.Container.Resolve<IConfigurationManager>();
                    // The theme's hex string, for example "#FF0000", is turned into a Forms colour
                    // and then an Android colour.
                    window.SetStatusBarColor(Color.FromHex(configurationManager.Config.ThemeColours.Main).ToAndroid());
                }
            }
        }

        public override void OnConfigurationChanged(Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);

            // A value of 0 means system auto-rotate is off, so the requested orientation stays
            // unchanged.
            if (Settings.System.GetInt(ContentResolver, Settings.System.AccelerometerRotation) == 0)
                return;

            var orientationHandler = DependencyService.Get<IOrientationHandler>();
            
            // Landscape is kept only when the orientation handler allows it; otherwise phones and
            // tablets fall through to portrait.
            if (newConfig.Orientation == Orientation.Landscape && orientationHandler.EnableLandScape)
            {
                LockRotation(Orientation.Landscape);
                return;
            }

            // Other idioms, such as desktop or TV, get no orientation lock.
            switch (Device.Idiom)
            {
                case TargetIdiom.Phone:                    
                    LockRotation(Orientation.Portrait);
                    break;
                case TargetIdiom.Tablet:
                    LockRotation(Orientation.Portrait);
                    break;
            }

        }

        private void LockRotation(Orientation orientation)
        {
            switch (orientation)
            {
                case Orientation.Portrait:
                    // Assigns only when the value differs, so a repeated call makes no new
                    // orientation request.
                    if (RequestedOrientation != ScreenOrientation.Portrait)
                        RequestedOrientation = ScreenOrientation.Portrait;
                    break;
                case Orientation.Landscape:
                    if (RequestedOrientation != ScreenOrientation.Landscape)
                        RequestedOrientation = ScreenOrientation.Landscape;
                    break;
            }
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            // Both permission helpers get the result before base handling, so each can complete
            // its own pending request.
            PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            PermissionsHandler.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        protected override void OnResume()
        {
            base.OnResume();

            if (_NfcAdapter != null)
            {
                // SingleTop delivers a scanned tag to this running instance through OnNewIntent
                // instead of starting a new activity.
                var intent = new Intent(this, GetType()).AddFlags(ActivityFlags.SingleTop);

                // Each inner array is a set of techs that must all be present, and the outer array
                // matches any of them, so a tag with Ndef or with MifareClassic is dispatched
                // here.
                _NfcAdapter.EnableForegroundDispatch(this,
                    PendingIntent.GetActivity(this, 0, intent, 0),
                    new[] { new IntentFilter(NfcAdapter.ActionTechDiscovered) },
                    new[]
                    {
                        new[] {Java.Lang.Class.FromType(typeof (Android.Nfc.Tech.Ndef)).Name},
                        new[] {Java.Lang.Class.FromType(typeof (Android.Nfc.Tech.MifareClassic)).Name}
                    }
                );
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();            
        }

        protected override void OnPause()
        {
            base.OnPause();

            // Foreground dispatch has to be disabled before the activity leaves the foreground,
            // matching the enable in OnResume.
            _NfcAdapter?.DisableForegroundDispatch(this);
        }

        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);

            // Passes tag intents to the scanner service together with this activity.
            _nfcScannerService?.OnNewIntent(this, intent);            
        }
    }

    /// <summary>
    /// Handed to the App constructor; Prism calls RegisterTypes during startup to bind the shared
    /// interfaces to Android implementations.
    /// </summary>
    public class AndroidInitializer : IPlatformInitializer
    {
        public void RegisterTypes(Prism.Ioc.IContainerRegistry containerRegistry)
        {
            // Plain Register binds transiently, so each resolve creates a new instance.
            containerRegistry.Register<IOperatingSystemMethods, AndroidMethods>();
            containerRegistry.Register<IDeviceInfo, Android.Shared.Sources.Utilities.DeviceInfo>();
            containerRegistry.Register<IImageResizer, Android.Shared.Sources.ImageResizer>();
            containerRegistry.Register<IFileHelper, Android.Shared.Sources.Utilities.FileHelper>();
            containerRegistry.Register<ISyncService, AndroidSyncService>();
        }
    }
}
