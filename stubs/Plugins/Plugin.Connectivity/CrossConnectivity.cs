// Stand-in for Xam.Plugin.Connectivity (CrossConnectivity.Current).
using Plugin.Connectivity.Abstractions;

namespace Plugin.Connectivity
{
    /// <summary>
    /// Holds the connectivity service in use; a platform may set its own.
    /// </summary>
    public static class CrossConnectivity
    {
        public static IConnectivity Current { get; set; } = new ConnectivityImplementation();
    }
}
