// Stand-in for Xam.Plugin.Connectivity (ConnectivityChangedEventArgs).
using System;

namespace Plugin.Connectivity.Abstractions
{
    /// <summary>
    /// Whether the device is connected after the change.
    /// </summary>
    public class ConnectivityChangedEventArgs : EventArgs
    {
        public bool IsConnected { get; set; }
    }
}
