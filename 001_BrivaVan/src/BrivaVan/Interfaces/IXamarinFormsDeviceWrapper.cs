/*
 * Mirrors Xamarin.Forms device members: platform strings, idiom, URI opening, main-thread dispatch
 * and StartTimer, whose Func<bool> keeps the timer repeating while it returns true.
 */
using System;
using Xamarin.Forms;

namespace BrivaVan.Interfaces
{
    public interface IXamarinFormsDeviceWrapper
    {
        string RuntimePlatform { get; }
        string iOS { get; }
        string Android { get; }
        void StartTimer(TimeSpan interval, Func<bool> callback);
        void BeginInvokeOnMainThread(Action action);
        string UWP { get; }
        void OpenUri(Uri uri);
        TargetIdiom Idiom { get; }
    }
}
