using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

// What Forms.Init gives Xamarin.Forms on Android, for this machine (inventory/host.md part B).
namespace BrivaVan.Host
{
    /// <summary>
    /// The device's UI thread: runs queued work one item at a time on the thread that pumps it. Its
    /// synchronization context counts the async void methods still running, and it prints what
    /// they throw instead of ending the program.
    /// </summary>
    public sealed class MainLoop
    {
        private readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
        private static readonly TimeSpan QuietLimit = TimeSpan.FromSeconds(3.5);
        private Operations _operations;
        /// <summary>The async void methods an earlier settle found waiting on a timer.</summary>
        private int _waitingOnTimers;

        public MainLoop() => _operations = new Operations(this);

        public int ThreadId { get; private set; } = Environment.CurrentManagedThreadId;

        /// <summary>Runs after each work item, as the renderers do after the UI thread's work.</summary>
        public Action AfterEach { get; set; }

        public void Enqueue(Action action) => _queue.Add(action);

        /// <summary>
        /// A new process: the app before it ends, so what it still awaits never comes back and its
        /// async void methods no longer count (they end on the context they began on).
        /// </summary>
        public void ForgetOperations()
        {
            _operations.Ended = true;
            _operations = new Operations(this);
            _waitingOnTimers = 0;
        }

        public void RunUntil(Func<bool> done)
        {
            Enter();
            while (!done())
            {
                if (_queue.TryTake(out var action, 20))
                {
                    Run(action);
                }
            }
        }

        public void RunFor(TimeSpan time)
        {
            var end = DateTime.UtcNow + time;
            RunUntil(() => DateTime.UtcNow >= end);
        }

        /// <summary>
        /// Runs queued work until none has come for <paramref name="idle"/> and no async void
        /// method is left running (or the rest waits for the user), or none has come for longer
        /// than the app's own short waits (what still runs then waits on a timer, and later settles
        /// do not wait for it), at most for <paramref name="limit"/>.
        /// </summary>
        public void RunUntilIdle(TimeSpan idle, TimeSpan limit, Func<bool> waitingForUser)
        {
            Enter();
            var end = DateTime.UtcNow + limit;
            var lastWork = DateTime.UtcNow;
            while (DateTime.UtcNow < end)
            {
                if (_queue.TryTake(out var action, 10))
                {
                    Run(action);
                    lastWork = DateTime.UtcNow;
                }
                else
                {
                    _waitingOnTimers = Math.Min(_waitingOnTimers, _operations.Count);
                    if (DateTime.UtcNow - lastWork >= QuietLimit)
                    {
                        _waitingOnTimers = _operations.Count;
                        return;
                    }
                    if (DateTime.UtcNow - lastWork >= idle && (_operations.Count <= _waitingOnTimers || waitingForUser()))
                    {
                        return;
                    }
                }
            }
        }

        public static void Report(string kind, Exception ex)
        {
            ex = ex.GetBaseException();
            var where = (ex.StackTrace ?? string.Empty).Split('\n').Take(3).Select(l => Environment.NewLine + "    " + l.Trim());
            Console.WriteLine($"[{kind}] {ex.GetType().Name}: {ex.Message}" + string.Concat(where));
        }

        private void Enter()
        {
            ThreadId = Environment.CurrentManagedThreadId;
            SynchronizationContext.SetSynchronizationContext(_operations);
        }

        private void Run(Action action)
        {
            try
            {
                action();
                AfterEach?.Invoke();
            }
            catch (Exception ex)
            {
                Report("unhandled", ex);
            }
        }

        /// <summary>The loop as the synchronization context of one start of the app.</summary>
        private sealed class Operations : SynchronizationContext
        {
            private readonly MainLoop _loop;
            private int _count;

            public Operations(MainLoop loop) => _loop = loop;

            public int Count => Volatile.Read(ref _count);

            public bool Ended { get; set; }

            public override void Post(SendOrPostCallback d, object state) => _loop.Enqueue(() => { if (!Ended) d(state); });
            public override SynchronizationContext CreateCopy() => this;
            public override void OperationStarted() => Interlocked.Increment(ref _count);
            public override void OperationCompleted() => Interlocked.Decrement(ref _count);
        }
    }

    /// <summary>
    /// Device.PlatformServices: the main loop, timers, the ticker, and the platform's name
    /// "Android", so the apps take their Android branches.
    /// </summary>
    public sealed class HostPlatformServices : IPlatformServices
    {
        private static readonly HttpClient _http = new HttpClient();
        private readonly MainLoop _loop;
        private readonly string _storeFolder;

        public HostPlatformServices(MainLoop loop, string storeFolder)
        {
            _loop = loop;
            _storeFolder = storeFolder;
        }
        /// <summary>Set when the app's process ends: its timers fire no more.</summary>
        public bool Stopped { get; set; }

        public string RuntimePlatform => Device.Android;
        public bool IsInvokeRequired => Environment.CurrentManagedThreadId != _loop.ThreadId;
        public OSAppTheme RequestedTheme => OSAppTheme.Light;
        public void BeginInvokeOnMainThread(Action action) => _loop.Enqueue(action);
        public Ticker CreateTicker() => new HostTicker(_loop);
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) =>
            size == NamedSize.Micro ? 10 : size == NamedSize.Small ? 12 : size == NamedSize.Large ? 18 : size == NamedSize.Title ? 24 : size == NamedSize.Header ? 96 : 14;

        /// <summary>
        /// As Android's handler does, the next interval starts once the callback has returned true.
        /// (The callback holds the timer, so the timer queue keeps it alive until disposed.)
        /// </summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => _loop.Enqueue(() =>
            {
                if (!Stopped && callback())
                {
                    timer.Change(interval, Timeout.InfiniteTimeSpan);
                }
                else
                {
                    timer.Dispose();
                }
            }));
            timer.Change(interval, Timeout.InfiniteTimeSpan);
        }

        public void OpenUriAction(Uri uri) => Console.WriteLine($"[device] opens {uri}");

        public void QuitApplication() => Console.WriteLine("[device] the application quits");
        public string GetHash(string input) => GetMD5Hash(input);
        public string GetMD5Hash(string input) => string.Concat(MD5.HashData(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
        public Color GetNamedColor(string name) => Color.Default;
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(100, 20));
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => _http.GetStreamAsync(uri, cancellationToken);
        public IIsolatedStorageFile GetUserStoreForApplication() => new HostStore(_storeFolder);
    }

    /// <summary>The app's isolated storage (Xamarin.Forms keeps its image cache there): a folder of the data folder.</summary>
    public sealed class HostStore : IIsolatedStorageFile
    {
        private readonly string _root;

        public HostStore(string root) => Directory.CreateDirectory(_root = root);

        public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));
        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));
        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));
        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));

        private string Full(string path) => Path.Combine(_root, path);
    }

    /// <summary>Drives animations: a signal on the main loop every 16 ms while one runs.</summary>
    public sealed class HostTicker : Ticker
    {
        private readonly MainLoop _loop;
        private Timer _timer;
        public HostTicker(MainLoop loop) => _loop = loop;
        protected override void EnableTimer() => _timer = new Timer(_ => _loop.Enqueue(() => SendSignals()), null, 16, 16);

        protected override void DisableTimer()
        {
            _timer?.Dispose();
            _timer = null;
        }
    }

    /// <summary>The platform's own resources: none.</summary>
    public sealed class HostSystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    /// <summary>Device.Info of a phone in portrait: 1080 x 1920 pixels at 3 pixels per unit.</summary>
    public sealed class HostScreen : DeviceInfo
    {
        public override Size PixelScreenSize => new Size(1080, 1920);
        public override Size ScaledScreenSize => new Size(360, 640);
        public override double ScalingFactor => 3;
    }

    /// <summary>
    /// Keeps Application.Properties in a file of the data folder, written with the
    /// DataContractSerializer as Xamarin.Forms does on Android, so each value keeps its type.
    /// </summary>
    public sealed class FileDeserializer : IDeserializer
    {
        private readonly object _lock = new object();
        private readonly DataContractSerializer _serializer = new DataContractSerializer(typeof(Dictionary<string, object>));
        private readonly string _path;
        public FileDeserializer(string path) => _path = path;

        public Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            lock (_lock)
            {
                if (!File.Exists(_path))
                {
                    return Task.FromResult<IDictionary<string, object>>(new Dictionary<string, object>());
                }
                using (var stream = File.OpenRead(_path))
                {
                    return Task.FromResult((IDictionary<string, object>)_serializer.ReadObject(stream));
                }
            }
        }

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            lock (_lock)
            {
                try
                {
                    using (var stream = File.Create(_path + ".tmp"))
                    {
                        _serializer.WriteObject(stream, new Dictionary<string, object>(properties));
                    }
                    File.Move(_path + ".tmp", _path, true);
                }
                catch (SerializationException ex)
                {
                    Console.WriteLine($"[device] the properties could not be saved: {ex.Message}");
                }
            }
            return Task.CompletedTask;
        }
    }
}
