using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using BrivaVan.Data;
using BrivaVan.Host;
using BrivaVan.Interfaces;
using BrivaVan.Models.NonSync;
using BrivaVan.Services.HeartbeatService;
using BrivaVan.Settings;
using BrivaVan.Utilities;
using Prism.Ioc;
using SQLite;
using Xamarin.Forms;
using Xunit;

namespace BrivaVan.Tests
{
    /// <summary>
    /// The work App and ManagerApp do with no button: at start, on resume and on reconnect, through
    /// their own handlers on the host. Each test has a device of its own on which Alex (PIN 1234)
    /// logs in and is booked on at site 100234 with service delivery, as far as the shared back end
    /// has him booked on already. The test of the work sent at start moves the seed's scheduled tour
    /// (Car park check) to fall due during it, and back, and clears the back end's heartbeats of
    /// Alex's duty.
    /// </summary>
    public class BackgroundWorkTests
    {
        private const string PublishedFormId = "6d1f0a52-8c3b-4f7e-a9d2-3b5c7e9f1a24";
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "brivavan-background-" + Guid.NewGuid().ToString("N"));
        private static bool _earlierDevicesSettled;
        private DeviceHost _host;
        private CommandRunner _runner;

        public BackgroundWorkTests() => _ = BackEndServer.Url;

        private void Start(string app = "App")
        {
            _host = DeviceHost.Start(app, _folder);
            _runner = new CommandRunner(_host);
        }

        /// <summary>The user leaves the app and starts it again.</summary>
        private void Restart(string app = "App")
        {
            Do("quit");
            Start(app);
        }

        /// <summary>
        /// Runs each command and what it starts, 2 s at most: once Alex is booked on, the app's
        /// check-call timer is an async void that waits until the next check call.
        /// </summary>
        private void Do(params string[] commands)
        {
            foreach (string command in commands)
            {
                _host.Loop.Enqueue(() => _runner.Execute(command));
                _host.Loop.RunUntilIdle(TimeSpan.FromMilliseconds(250), TimeSpan.FromSeconds(2), () => _host.Dialogs.Showing().Any());
            }
        }

        private void WaitFor(Func<bool> done, int seconds = 15)
        {
            var end = DateTime.UtcNow.AddSeconds(seconds);
            _host.Loop.RunUntil(() => done() || DateTime.UtcNow > end);
            Assert.True(done());
        }

        private IApplicationProperties Properties => _host.App.Container.Resolve<IApplicationProperties>();

        private IConfigurationManager Configuration => _host.App.Container.Resolve<IConfigurationManager>();

        private bool Syncing => _host.App.Container.Resolve<ISyncService>().IsSyncRunning;

        private static List<string> Requests() => File.ReadLines(Path.Combine(BackEndServer.DataFolder, "requests.log")).ToList();

        private static List<string> RequestsSince(int mark) => Requests().Skip(mark).ToList();

        private static SQLiteConnection Server() => new SQLiteConnection(Path.Combine(BackEndServer.DataFolder, "sites", "site501.db3"));

        /// <summary>A sync of the site database, once none is running.</summary>
        private void Sync() => WaitFor(() => !Syncing && _host.App.Container.Resolve<ISyncService>().StartBackgroundSync(Configuration, true));

        /// <summary>A file of the app's local folder, with the seed's logo as its content.</summary>
        private string Photo(string folder, string name)
        {
            string path = Path.Combine(_folder, folder, name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.Copy(Path.Combine(AppContext.BaseDirectory, "backend", "seed", "logo.png"), path, true);
            return path;
        }

        /// <summary>
        /// Registers the device, logs Alex in with service delivery and books him on if he is not
        /// yet, taps the toast that says so, then waits for the first sync.
        /// </summary>
        private void BookOn()
        {
            Start();
            if (!_earlierDevicesSettled)
            {
                // Work that devices started before in this test process left scheduled (the retries
                // of a failed sync, up to 8 s on) would run on this device's properties and folder.
                Do("wait 8");
                _earlierDevicesSettled = true;
            }
            Do("set ObnedorCode BRIVA01", "tap Authenticate", "set Pin 1234", "tap Login", "answer Yes");
            if (_host.TopPage() is Views.HomePage)
            {
                Do("gps 51.5 -0.12", "tap MenuButtonTapped", "set Sin 100234", "tap OnOkButtonTapped", "answer Yes");
            }
            Do("answer tap");
            WaitFor(() => Properties.ContainsKey("PrimarySyncCompleted") && (bool)Properties.GetValueForKey("PrimarySyncCompleted") && !Syncing);
        }

        [Fact]
        public void A_start_clears_temp_photos_and_old_tour_orders_and_records_a_new_version()
        {
            BookOn();
            string incidentTemp = Photo("incident_photos", "temp_1.png"), tourTemp = Photo("tour_location_photos", "temp_2.png");
            var oldOrder = new CachedTourLocation { TourId = Guid.NewGuid(), DutyId = "1", Order = 1 };
            var currentOrder = new CachedTourLocation { TourId = Guid.NewGuid(), DutyId = Configuration.PunchResponseData.DutyId, Order = 1 };
            DependencyService.Get<IDataService>().InsertList(new List<object> { oldOrder, currentOrder }, true);
            Properties.SaveProperty("AppVersion", "0.9.0", true);
            int mark = Requests().Count;

            Restart();
            WaitFor(() => RequestsSince(mark).Any(r => r.Contains("POST /zumero/site501")) && DependencyService.Get<IDataService>().GetCachedTourLocations(oldOrder.TourId).Count == 0);

            Assert.False(File.Exists(incidentTemp) || File.Exists(tourTemp));
            Assert.Equal(typeof(App).Assembly.GetName().Version.ToString(3), Properties.GetValueForKey("AppVersion"));
            Assert.Single(DependencyService.Get<IDataService>().GetCachedTourLocations(currentOrder.TourId));
        }

        [Fact]
        public void A_start_more_than_120_whole_hours_after_book_on_deletes_the_site_database_and_upload_files()
        {
            BookOn();
            string database = Configuration.GetCurrentAppPath();
            int Marked()
            {
                using var db = new SQLiteConnection(database);
                return db.ExecuteScalar<int>("PRAGMA user_version");
            }
            using (var db = new SQLiteConnection(database))
            {
                db.Execute("PRAGMA user_version = 7");
            }
            Properties.SaveProperty("BookOnUtcDateTime", DateTime.UtcNow.AddHours(-120.9).ConvertToUnixTimestamp(), true);
            int mark = Requests().Count;

            Restart();
            WaitFor(() => RequestsSince(mark).Any(r => r.Contains("POST /zumero/site501")) && !Syncing);

            Assert.Equal(7, Marked());
            string photo = Photo("incident_photos", Guid.NewGuid() + ".png");
            Properties.SaveProperty("BookOnUtcDateTime", DateTime.UtcNow.AddHours(-121).ConvertToUnixTimestamp(), true);
            mark = Requests().Count;

            Restart();
            WaitFor(() => RequestsSince(mark).Any(r => r.Contains("POST /zumero/site501")) && !Syncing);

            Assert.Equal(0, Marked());
            Assert.False(File.Exists(photo));
            Assert.DoesNotContain(RequestsSince(mark), r => r.Contains(Path.GetFileName(photo)));
        }

        [Fact]
        public void A_start_once_booked_on_sends_photos_heartbeat_and_pending_forms_and_gives_the_scheduled_tours_notice()
        {
            BookOn();
            string photo = Photo("tour_location_photos", Guid.NewGuid() + ".png");
            var submission = new CachedFormSubmission { SubmissionId = Guid.NewGuid(), PublishedId = new Guid(PublishedFormId), JsonSubmission = "{}", CreatedOn = DateTime.UtcNow, Status = (int)FormSubmissionStatus.Ready, CanDelete = 1 };
            DependencyService.Get<IDataService>().InsertOrReplace(submission, true);
            int dutyId = int.Parse(Configuration.PunchResponseData.DutyId);
            using var server = Server();
            string dueTime = server.ExecuteScalar<string>("SELECT DueTime FROM ServiceDelivery_TourDefinition WHERE Name = 'Car park check'");
            try
            {
                Sync();
                Do("quit");
                server.Execute("DELETE FROM ServiceDelivery_Heartbeat WHERE DutyId = ?", dutyId);
                server.Execute("UPDATE ServiceDelivery_TourDefinition SET DueTime = ? WHERE Name = 'Car park check'", DateTime.UtcNow.AddSeconds(15).ToString("yyyy-MM-dd HH:mm:ss.fff"));
                Sync();
                // On the phone a new start is a new process, whose heartbeat timer has not started.
                typeof(HeartbeatOperation).GetField("_timerHasStarted", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
                int mark = Requests().Count;

                Start();
                WaitFor(() => _host.Dialogs.Showing().Any(d => d.Text.Contains(_host.App.Container.Resolve<ITranslator>().GetValue("ScheduleTourIsDue"))), 40);

                Assert.Contains(RequestsSince(mark), r => r.Contains("PUT /blob/tours/" + Path.GetFileName(photo)));
                Assert.Contains(RequestsSince(mark), r => r.Contains("/employeeapp/1.0/form/submitted") && r.Contains(submission.SubmissionId.ToString()));
                Assert.False(File.Exists(photo));
                // The heartbeat goes with the next sync: its own, or the resume's if that was skipped.
                Do("sleep", "resume");
                WaitFor(() => server.ExecuteScalar<int>("SELECT COUNT(*) FROM ServiceDelivery_Heartbeat WHERE DutyId = ?", dutyId) > 0);
            }
            finally
            {
                server.Execute("UPDATE ServiceDelivery_TourDefinition SET DueTime = ? WHERE Name = 'Car park check'", dueTime);
            }
        }

        [Fact]
        public void A_resume_while_the_camera_or_the_NFC_scanner_is_open_leaves_the_pending_work_for_the_next()
        {
            BookOn();
            string photo = Photo("incident_photos", Guid.NewGuid() + ".png");
            // The flags as they stand while the camera or the scanner is open: the app's code sets
            // only UsingNFCScanner, on iOS, so the test sets them.
            Properties.SaveProperty("UsingCamera", true, true);

            Do("sleep", "resume", "wait 1");

            Assert.True(File.Exists(photo));
            Assert.True((bool)Properties.GetValueForKey("UsingCamera"));
            Properties.SaveProperty("UsingCamera", false, true);
            Properties.SaveProperty("UsingNFCScanner", true, true);

            Do("sleep", "resume", "wait 1");

            Assert.True(File.Exists(photo));
            Assert.False((bool)Properties.GetValueForKey("UsingNFCScanner"));
            Do("sleep", "resume");
            WaitFor(() => !File.Exists(photo));
            Assert.Contains(Requests(), r => r.Contains("PUT /blob/incidents/" + Path.GetFileName(photo)));
        }

        [Fact]
        public void Coming_back_online_starts_a_sync()
        {
            BookOn();
            int mark = Requests().Count;

            Do("offline", "wait 1");

            Assert.DoesNotContain(RequestsSince(mark), r => r.Contains("/zumero/"));
            Do("online");
            WaitFor(() => RequestsSince(mark).Any(r => r.Contains("POST /zumero/site501")));
        }

        [Fact]
        public void ManagerApp_syncs_its_site_at_start()
        {
            Start("ManagerApp");
            Do("set ObnedorCode BRIVA01", "set Username manager", "set Password Manager#1", "tap Authenticate", "tap NavigateToSiteTreePage", "set Sin 100234", "tap SelectSite");
            WaitFor(() => Configuration.SiteDetailsResponseData != null && !Syncing);
            int mark = Requests().Count;

            Restart("ManagerApp");

            WaitFor(() => RequestsSince(mark).Any(r => r.Contains("POST /zumero/site501")));
        }
    }
}
