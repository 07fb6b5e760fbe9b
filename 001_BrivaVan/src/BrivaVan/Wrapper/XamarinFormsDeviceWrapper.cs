/*
 * Passes each member straight through to the static Xamarin.Forms Device class and keeps no state.
 * The platform names come back as the strings that Device itself defines.
 */
using System;
using BrivaVan.Interfaces;
using Xamarin.Forms;

namespace BrivaVan.Wrapper
{
    /// <summary>
    /// Forwards to Xamarin.Forms Device, so view models can be given another device in tests.
    /// </summary>
    public class XamarinFormsDeviceWrapper : IXamarinFormsDeviceWrapper
    {
        public string RuntimePlatform => Device.RuntimePlatform;
        public string iOS => Device.iOS;
        public string Android => Device.Android;
        public string UWP => Device.UWP;
        public TargetIdiom Idiom => Device.Idiom;

        /// <summary>
        /// Device runs the callback again after each interval for as long as it returns true.
        /// </summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Device.StartTimer(interval, callback);
        }

        public void BeginInvokeOnMainThread(Action action)
        {
            Device.BeginInvokeOnMainThread(action);
        }

        public void OpenUri(Uri uri)
        {
            Device.OpenUri(uri);
        }
    }
}
