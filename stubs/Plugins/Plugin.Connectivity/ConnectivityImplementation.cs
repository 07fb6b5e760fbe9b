// Stand-in for Xam.Plugin.Connectivity (the default implementation).
using Plugin.Connectivity.Abstractions;

namespace Plugin.Connectivity
{
    /// <summary>
    /// Connected until told otherwise; whoever watches the network reports changes through
    /// <see cref="SetConnected"/>.
    /// </summary>
    public class ConnectivityImplementation : IConnectivity
    {
        public event ConnectivityChangedEventHandler ConnectivityChanged;

        public bool IsConnected { get; private set; } = true;

        /// <summary>
        /// Records the new state and raises ConnectivityChanged when it differs.
        /// </summary>
        public void SetConnected(bool isConnected)
        {
            if (IsConnected == isConnected)
            {
                return;
            }
            IsConnected = isConnected;
            ConnectivityChanged?.Invoke(this, new ConnectivityChangedEventArgs { IsConnected = isConnected });
        }
    }
}
