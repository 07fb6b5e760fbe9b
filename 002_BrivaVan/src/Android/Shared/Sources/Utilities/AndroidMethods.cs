/*
 * Answers the app's operating-system queries on Android: ending the process, reporting root
 * access, detecting mock locations and reading the version name. Mock-location checks split by API
 * level, reading the global mock-location setting up to 22 and checking the last known fix above
 * 22. The class registers itself as a location listener only for that check, which is why it
 * derives from Java.Lang.Object and carries empty listener callbacks.
 */
using Android.App;
using Android.Content;
using Android.Locations;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using BrivaVan.Interfaces;
using System;

namespace Android.Shared.Sources.Utilities
{
    internal class AndroidMethods : Java.Lang.Object, IOperatingSystemMethods, ILocationListener
    {
        public void CloseApp()
        {
            // Kills the current process by its own id.
            Process.KillProcess(Process.MyPid());
        }

        public bool IsDeviceRooted()
        {
            // Runs su, sends id and returns true only if the reply contains uid=0; any exception
            // gives false.
            return ExecuteAsRootBase.canRunRootCommands();
        }

        public bool IsMockLocationEnabled()
        {
            var currentContext = Application.Context;
            // Returns false above API 22, where IsMockLocationOn takes over; at or below 22 any
            // setting value other than "0" counts as enabled.
            return ((int)Build.VERSION.SdkInt <= 22) && !Settings.Secure.GetString(currentContext.ContentResolver, Settings.Secure.MockLocation).Equals("0");
        }

        /// <summary>
        /// Return the version name as defined in app specific AndroidManifest.xml file.
        /// </summary>
        public string GetVersionName()
        {
            var currentContext = Application.Context;
            return currentContext.PackageManager.GetPackageInfo(currentContext.PackageName, 0).VersionName;
        }

        /// <summary>
        /// Both overlay getters return null on this platform.
        /// </summary>
        public Func<object> GetSelfieOverlay()
        {
            return null;
        }

        public Func<object> GetIdBadgeOverlay()
        {
            return null;
        }

        public bool IsMockLocationOn()
        {
            // Returns false at API 22 and below, where IsMockLocationEnabled applies.
            if ((int)Android.OS.Build.VERSION.SdkInt > 22)
            {
                LocationManager locationManager = (LocationManager)Android.App.Application.Context.GetSystemService(Context.LocationService);
                Criteria locationCritera = new Criteria();

                locationCritera.PowerRequirement = Power.Low;
                locationCritera.Accuracy = Accuracy.Fine;

                int checkFrequency = 5000;
                // Passing false lets a disabled provider be chosen as best.
                string providerName = locationManager.GetBestProvider(locationCritera, false);

                // The listener registration asks for updates every 5000 ms with no minimum
                // distance, and is removed once the last known fix is read.
                locationManager.RequestLocationUpdates(providerName, checkFrequency, 0, this);
                Android.Locations.Location location = locationManager.GetLastKnownLocation(providerName);
                locationManager.RemoveUpdates(this);
                if (location != null)
                {
                    // A missing last known fix falls through to false.
                    return location.IsFromMockProvider;
                }
            }
            return false;
        }

        /// <summary>
        /// These empty callbacks exist only to satisfy ILocationListener.
        /// </summary>
        public void OnLocationChanged(Android.Locations.Location location)
        {
            //no need implement
        }

        public void OnProviderDisabled(string provider)
        {
            //no need implement
        }

        public void OnProviderEnabled(string provider)
        {
            //no need implement
        }

        public void OnStatusChanged(string provider, [GeneratedEnum] Availability status, Bundle extras)
        {
            //no need implement
        }
    }
}
