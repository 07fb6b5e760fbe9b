// Stand-in for Xam.Plugin.Geolocator (IGeolocator).
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Plugin.Geolocator.Abstractions
{
    /// <summary>
    /// The device's position: read once, or followed while listening.
    /// </summary>
    public interface IGeolocator
    {
        /// <summary>
        /// Wanted accuracy in metres.
        /// </summary>
        double DesiredAccuracy { get; set; }

        bool IsListening { get; }

        bool IsGeolocationEnabled { get; }

        event EventHandler<PositionEventArgs> PositionChanged;

        /// <summary>
        /// The last position the device knows, or null.
        /// </summary>
        Task<Position> GetLastKnownLocationAsync();

        /// <summary>
        /// A current position; a timeout without one ends in TaskCanceledException.
        /// </summary>
        Task<Position> GetPositionAsync(TimeSpan? timeout = null, CancellationToken? token = null, bool includeHeading = false);

        Task<bool> StartListeningAsync(TimeSpan minimumTime, double minimumDistance, bool includeHeading = false, ListenerSettings listenerSettings = null);

        Task<bool> StopListeningAsync();
    }
}
