// Stand-in for Xam.Plugin.Connectivity (ConnectivityChangedEventHandler).
namespace Plugin.Connectivity.Abstractions
{
    public delegate void ConnectivityChangedEventHandler(object sender, ConnectivityChangedEventArgs e);
}
