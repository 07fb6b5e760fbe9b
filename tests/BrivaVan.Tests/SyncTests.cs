/*
 * Runs the sync service directly against the back end's site databases, with interface fakes that
 * answer each call by method name and arguments. The configuration fake supplies the site
 * credentials, the back end URL and database paths in a folder that belongs to each test instance.
 * The same DataService reads the local database and is handed to the sync service through the
 * dependency fake, so both work on one file. The back-off test starts a full app host instead and
 * reads the app's private failure fields by reflection. A fake throws NotSupportedException on any
 * call it does not expect.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using BrivaVan.Data;
using BrivaVan.Host;
using BrivaVan.Interfaces;
using BrivaVan.Models;
using BrivaVan.Models.Config;
using BrivaVan.Settings;
using Prism.Ioc;
using SQLite;
using Xamarin.Forms;
using Xunit;

namespace BrivaVan.Tests
{
    /// <summary>
    /// The sync service against the replacement back end's site databases.
    /// </summary>
    public class SyncTests
    {
        private readonly string _deviceDir = Path.Combine(Path.GetTempPath(), "brivavan-device-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Holds whatever the sync service saves through the properties fake.
        /// </summary>
        private readonly Dictionary<string, object> _properties = new Dictionary<string, object>();
        private readonly IConfigurationManager _configuration;
        private readonly DataService _dataService;
        private readonly ZumeroSyncService _syncService;

        public SyncTests()
        {
            // Clears any app left current by a host started in another test of the process.
            Application.Current = null;
            Directory.CreateDirectory(_deviceDir);
            // Property getters arrive as get_ names; GetCurrentAppPath gives cache.db3 when its
            // first argument is true and site501.db3 otherwise, and GetSiteSwitchInfo gives three
            // empty strings.
            _configuration = Fake<IConfigurationManager>.Of((name, args) => name switch
            {
                "get_ZumeroUsername" => "site501",
                "get_ZumeroPassword" => "zs-501-secret",
                "get_Config" => new BrivaVanConfig { ZumeroUrl = BackEndServer.Url },
                "GetCurrentAppPath" => Path.Combine(_deviceDir, (bool)args[0] ? "cache.db3" : "site501.db3"),
                "GetSiteSwitchInfo" => (string.Empty, string.Empty, string.Empty),
                _ => throw new NotSupportedException(name)
            });
            _dataService = new DataService(_configuration, null);
            // SaveProperty stores its value in the dictionary and returns it; any other call
            // throws.
            var properties = Fake<IApplicationProperties>.Of((name, args) => name == "SaveProperty" ? _properties[(string)args[0]] = args[1] : throw new NotSupportedException(name));
            // Every call returns the same DataService, so the sync service and the test share one
            // database.
            var dependencies = Fake<IDependencyServiceWrapper>.Of((name, args) => _dataService);
            // Logging calls are accepted and return null.
            var logging = Fake<ILoggingService>.Of((name, args) => null);
            _syncService = new ZumeroSyncService(_configuration, dependencies, logging, properties);
        }

        /// <summary>
        /// Counts rows in the back end's copy of the site database, not the device's.
        /// </summary>
        private int ServerRows(string sql, params object[] args)
        {
            using var db = new SQLiteConnection(Path.Combine(BackEndServer.DataFolder, "sites", "site501.db3"));
            return db.ExecuteScalar<int>(sql, args);
        }

        [Fact]
        public void A_sync_brings_the_site_database_and_takes_the_rows_written_here()
        {
            Assert.True(_dataService.HasNeverBeenSynced());

            // The call has finished by the time it returns, as the next assert shows with no sync
            // running.
            Assert.True(_syncService.StartBackgroundSync(_configuration, true));

            Assert.False(_syncService.IsSyncRunning);
            Assert.True((bool)_properties["HasNeverBeenSynced"]);
            Assert.False(_dataService.HasNeverBeenSynced());
            Assert.Equal("21.5.0", _dataService.GetBackendVersion());
            // The duty id changes with the UTC day of the year, so on day 60 it is 9001060.
            int dutyId = 9001000 + DateTime.UtcNow.DayOfYear;
            Assert.Contains("Night patrol", _dataService.GetAvailableTours(501, 1001, dutyId).Select(t => t.Name));
            Assert.Contains("Security breach", _dataService.GetActiveIncidentTypes(501, false).Select(t => t.Name));

            var heartbeat = new ServiceDelivery_Heartbeat { DutyId = dutyId, LastUpdated = DateTime.UtcNow };
            _dataService.Insert(heartbeat);
            // A row written here stays local until the next sync.
            Assert.Equal(0, ServerRows("SELECT COUNT(*) FROM ServiceDelivery_Heartbeat WHERE Id = ?", heartbeat.Id.ToByteArray()));

            Assert.True(_syncService.StartBackgroundSync(_configuration, true));

            Assert.Equal(1, ServerRows("SELECT COUNT(*) FROM ServiceDelivery_Heartbeat WHERE Id = ? AND DutyId = ?", heartbeat.Id.ToByteArray(), dutyId));
            // The uploaded heartbeat is still the latest one read locally after the sync.
            Assert.Equal(heartbeat.Id, _dataService.GetLatestHeartbeat(dutyId).Id);
        }

        [Fact]
        public void A_refused_sync_keeps_the_rows_written_here_for_the_next_one()
        {
            _syncService.StartBackgroundSync(_configuration, true);
            var heartbeat = new ServiceDelivery_Heartbeat { DutyId = 42, LastUpdated = DateTime.UtcNow };
            _dataService.Insert(heartbeat);
            // The same parameters as the configuration's, with only the password changed.
            SyncParams refused = BaseSyncService.GetSyncParams(_configuration);
            refused.Password = "wrong";

            _syncService.StartBackgroundSync(refused, true);

            Assert.False(_syncService.IsSyncRunning);
            // The refused sync uploaded nothing.
            Assert.Equal(0, ServerRows("SELECT COUNT(*) FROM ServiceDelivery_Heartbeat WHERE Id = ?", heartbeat.Id.ToByteArray()));

            // The row written before the refusal is still queued and goes up with this sync.
            _syncService.StartBackgroundSync(_configuration, true);

            Assert.Equal(1, ServerRows("SELECT COUNT(*) FROM ServiceDelivery_Heartbeat WHERE Id = ?", heartbeat.Id.ToByteArray()));
        }

        [Fact]
        public void A_failed_sync_counts_towards_the_apps_retry_back_off()
        {
            var host = DeviceHost.Start("App", _deviceDir);
            var app = (App)host.App;
            ISyncService syncService = app.Container.Resolve<ISyncService>();
            // Port 0 takes a free port, which is released right after, so connecting to the URL is
            // refused.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var unreachable = new SyncParams { DatabasePath = Path.Combine(_deviceDir, "site501.db3"), ServerUrl = $"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}", RemoteDatabaseName = "site501", Username = "site501", Password = "zs-501-secret" };
            listener.Stop();
            // Reads private fields by name, so renaming them breaks this test.
            object BackOff(string field) => typeof(App).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(app);

            syncService.StartBackgroundSync(unreachable, true);
            // Lets the app handle the failure before its state is checked.
            host.Settle();

            Assert.Equal(SyncStatus.Failed, app.CurrentSyncStatus);
            Assert.Equal(1, BackOff("_failedSyncCount"));
            // The delay doubles with each failure: 4000 ms after the first, 8000 ms after the
            // second.
            Assert.Equal(4000, BackOff("_reAttemptSyncDelayMilliseconds"));

            syncService.StartBackgroundSync(unreachable, true);
            host.Settle();

            Assert.Equal(2, BackOff("_failedSyncCount"));
            Assert.Equal(8000, BackOff("_reAttemptSyncDelayMilliseconds"));
        }

        /// <summary>
        /// An implementation of T that answers each call by the method's name and arguments.
        /// </summary>
        public class Fake<T> : DispatchProxy
        {
            /// <summary>
            /// Set once in Of, right after the proxy is created.
            /// </summary>
            private Func<string, object[], object> _answer;

            public static T Of(Func<string, object[], object> answer)
            {
                // The proxy instance is cast through object because T is not known to be a
                // Fake<T>.
                T fake = Create<T, Fake<T>>();
                ((Fake<T>)(object)fake)._answer = answer;
                return fake;
            }

            /// <summary>
            /// Only the method name is passed, so overloads share one answer.
            /// </summary>
            protected override object Invoke(MethodInfo targetMethod, object[] args) => _answer(targetMethod.Name, args);
        }
    }
}
