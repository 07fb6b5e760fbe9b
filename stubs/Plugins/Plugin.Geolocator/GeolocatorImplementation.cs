// Stand-in for Xam.Plugin.Geolocator (the default implementation).
using System;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Geolocator.Abstractions;

namespace Plugin.Geolocator
{
    /// <summary>
    /// Knows no position until one is given through <see cref="SetPosition"/>; waiting readers
    /// get it then, and listeners are told while listening.
    /// </summary>
    public class GeolocatorImplementation : IGeolocator
    {
        private readonly object _lock = new object();
        private Position _position;
        private TaskCompletionSource<Position> _nextPosition = new TaskCompletionSource<Position>(TaskCreationOptions.RunContinuationsAsynchronously);

        public event EventHandler<PositionEventArgs> PositionChanged;

        public double DesiredAccuracy { get; set; }

        public bool IsListening { get; private set; }

        /// <summary>
        /// Whether location services are on; true unless set otherwise.
        /// </summary>
        public bool IsGeolocationEnabled { get; set; } = true;

        /// <summary>
        /// Gives the device's position: it becomes the last known one and listeners hear of it.
        /// </summary>
        public void SetPosition(Position position)
        {
            TaskCompletionSource<Position> waiting;
            lock (_lock)
            {
                _position = position;
                waiting = _nextPosition;
                _nextPosition = new TaskCompletionSource<Position>(TaskCreationOptions.RunContinuationsAsynchronously);
            }
            waiting.TrySetResult(position);
            if (IsListening)
            {
                PositionChanged?.Invoke(this, new PositionEventArgs(position));
            }
        }

        public Task<Position> GetLastKnownLocationAsync()
        {
            lock (_lock)
            {
                return Task.FromResult(_position);
            }
        }

        public async Task<Position> GetPositionAsync(TimeSpan? timeout = null, CancellationToken? token = null, bool includeHeading = false)
        {
            Task<Position> next;
            lock (_lock)
            {
                if (_position != null)
                {
                    return _position;
                }
                next = _nextPosition.Task;
            }
            var cancel = token ?? CancellationToken.None;
            var delay = Task.Delay(timeout ?? Timeout.InfiniteTimeSpan, cancel);
            if (await Task.WhenAny(next, delay).ConfigureAwait(false) != next)
            {
                throw new TaskCanceledException("No position came before the timeout.");
            }
            return await next.ConfigureAwait(false);
        }

        public Task<bool> StartListeningAsync(TimeSpan minimumTime, double minimumDistance, bool includeHeading = false, ListenerSettings listenerSettings = null)
        {
            IsListening = true;
            return Task.FromResult(true);
        }

        public Task<bool> StopListeningAsync()
        {
            IsListening = false;
            return Task.FromResult(true);
        }
    }
}
