// Stand-in for Xam.Plugin.Connectivity (IConnectivity).
namespace Plugin.Connectivity.Abstractions
{
    /// <summary>
    /// Reports when the device goes on or off line.
    /// </summary>
    public interface IConnectivity
    {
        bool IsConnected { get; }

        event ConnectivityChangedEventHandler ConnectivityChanged;
    }
}
