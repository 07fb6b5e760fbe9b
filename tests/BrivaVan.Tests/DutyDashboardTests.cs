/*
 * Drives the app on a DeviceHost through typed commands, as a user would, against a running back
 * end, then checks the duty page's tile rules directly. A class fixture logs one device in once.
 * Each test then restarts the app on that folder with Start and reads pages, view models and list
 * rows. Where a test changes the back end's site 501 database, it puts it back in finally. The
 * last two tests run DutyPageGridItemSourceGenerator over a copy of the device's synced site
 * database, so their edits leave the device untouched.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BrivaVan.Data;
using BrivaVan.Features.Form;
using BrivaVan.Host;
using BrivaVan.Interfaces;
using BrivaVan.Models;
using BrivaVan.Models.Briefing;
using BrivaVan.Models.Config;
using BrivaVan.Models.WebService;
using BrivaVan.Services;
using BrivaVan.Utilities;
using BrivaVan.ViewModels;
using BrivaVan.Wrapper;
using Prism.Ioc;
using SQLite;
using Xamarin.Forms;
using Xunit;

namespace BrivaVan.Tests
{
    /// <summary>
    /// Jobs 10, 11, 12 and 33 from the duty page, as the user does them on the host, then the rules
    /// of the duty page's tiles. Alex (PIN 1234, duty 9001 with a service-delivery licence at site
    /// 501) logs in once on one device, allowing service delivery; each test starts the app again on
    /// it. Tests that change the back end's site database put it back; the briefing rows they add
    /// are Alex's own.
    /// </summary>
    public class DutyDashboardTests : IClassFixture<DutyDashboardTests.LoggedInDevice>
    {
        /// <summary>
        /// Differs by day of the year and is fixed for the run; day 45, for example, gives 9001045.
        /// It is the duty the back end's briefing rows are counted under, and the duty given to
        /// rows the tests write.
        /// </summary>
        private static readonly int DutyId = 9001000 + DateTime.UtcNow.DayOfYear;
        private readonly string _folder;
        /// <summary>
        /// Replaced on every Start, so each test, and each restart within a test, works with a
        /// fresh app instance over the same files.
        /// </summary>
        private DeviceHost _host;
        private CommandRunner _runner;

        public DutyDashboardTests(LoggedInDevice device) => _folder = device.Folder;

        /// <summary>
        /// xUnit builds this once for the class and hands it to every test's constructor, so the
        /// login and the data it synced are shared by all tests.
        /// </summary>
        public class LoggedInDevice
        {
            public string Folder { get; } = Path.Combine(Path.GetTempPath(), "brivavan-duty-" + Guid.NewGuid().ToString("N"));

            public LoggedInDevice()
            {
                // The value is discarded; the read is there for what BackEndServer does on first
                // use, before the login talks to it.
                _ = BackEndServer.Url;
                // A test instance is built only to reuse LogIn; "answer Yes" replies to the prompt
                // the login raises.
                var tests = new DutyDashboardTests(this);
                tests.LogIn(Folder, "1234", "answer Yes");
            }
        }

        /// <summary>Registers a new device in the folder and logs in with the PIN, with the selfie the site asks for.</summary>
        private void LogIn(string folder, string pin, params string[] onLogin)
        {
            Start(folder);
            Do("set ObnedorCode BRIVA01", "tap Authenticate", $"set Pin {pin}", "tap Login");
            // onLogin runs between Login and the selfie, for any prompt the login raises: the
            // fixture answers Yes, and the second device answers nothing.
            Do(onLogin);
            // The selfie is the logo.png copied with the test binaries into the back end's seed
            // folder.
            Do($"photo {Path.Combine(AppContext.BaseDirectory, "backend", "seed", "logo.png")}", "tap TakeSelfie", "tap Submit");
            // Dialogs that offer a tap answer keep being dismissed until none is showing, however
            // many the login raises.
            while (_host.Dialogs.Showing().Any(d => d.Answers.Contains("tap")))
            {
                Do("answer tap");
            }
        }

        private void Start(string folder)
        {
            _host = DeviceHost.Start("App", folder);
            _runner = new CommandRunner(_host);
        }

        /// <summary>The app started again on the home page, then the duty page opened.</summary>
        private void Duty()
        {
            // Each call restarts the app on the shared folder and expects it to open on the home
            // page, because the fixture has already logged in.
            Start(_folder);
            Assert.Equal("HomePage", Page);
            Do("tap ServiceTapped");
            Assert.Equal("DutyPage", Page);
        }

        /// <summary>Runs the commands as typed, each to its end, and returns what the device printed.</summary>
        private string Do(params string[] commands) => Phone.Do(_host, _runner, commands);

        /// <summary>
        /// Null when no page is on top, so a failed navigation shows up as an assertion mismatch
        /// rather than an exception.
        /// </summary>
        private string Page => _host.TopPage()?.GetType().Name;

        /// <summary>
        /// Throws InvalidCastException if the top page's binding context is not a T, so call it
        /// only on the page expected.
        /// </summary>
        private T ViewModel<T>() => (T)_host.TopPage().BindingContext;

        /// <summary>The rows of the page's list as the screen shows them: title | count.</summary>
        private List<string> Rows() => _host.TopPage().Descendants().OfType<ListView>().Single().TemplatedItems
            .Cast<TextCell>().Select(c => $"{c.Text} | {c.Detail}").ToList();

        /// <summary>
        /// Tests compare against the translator's text for a key, so they hold in whatever language
        /// the app runs.
        /// </summary>
        private string Text(string key) => _host.App.Container.Resolve<ITranslator>().GetValue(key);

        private IApplicationProperties Properties => _host.App.Container.Resolve<IApplicationProperties>();

        /// <summary>
        /// Opens the back end's own site 501 database, not the device's, so tests can change and
        /// inspect what the server holds.
        /// </summary>
        private static SQLiteConnection ServerSite() => new SQLiteConnection(Path.Combine(BackEndServer.DataFolder, "sites", "site501.db3"));

        /// <summary>
        /// Only this run's DutyId is counted, so rows from other duties do not disturb the
        /// before-and-after comparisons.
        /// </summary>
        private int BriefingRows(SQLiteConnection db) => db.ExecuteScalar<int>("SELECT COUNT(*) FROM ServiceDelivery_Briefing WHERE DutyId = ?", DutyId);

        [Fact]
        public void The_duty_page_shows_the_synced_sites_tiles_and_a_tile_opens_its_page()
        {
            Duty();

            // The number after a list's name in a tap is its row counted from 1, so IncidentTypes
            // 2 is the Tours tile.
            Assert.Equal(new[] { "Briefing", "Tours", "Audits", "Forms", "Security breach", "Maintenance issue" }, Rows().Select(r => r.Split(" | ")[0]));
            Do("tap IncidentTypes 2");
            Assert.Equal("ToursListPage", Page);
        }

        [Fact]
        public void The_sync_button_brings_the_back_offices_changes_to_the_tiles_and_the_site_info()
        {
            Duty();
            using var server = ServerSite();
            try
            {
                // Incident type 3 gets a display order and the site gets new instructions on the
                // server; neither reaches the device until the sync button is tapped.
                server.Execute("UPDATE ServiceDelivery_ServiceProfiles_EffectiveDates_Incidents SET DisplayOrder = 3 WHERE IncidentTypeId = 3");
                server.Execute("UPDATE ZumeroSites SET SiteInstructions = 'Keys moved to the night safe.' WHERE SiteId = 501");

                Do("tap SyncDb");

                // Fire alarm, type 3, now ends the tile list with no open incidents.
                Assert.Equal("Fire alarm | 0", Rows().Last());
                Do("tap SiteInfoButtonTapped");
                Assert.Equal("Keys moved to the night safe.", ViewModel<SiteInfoPageViewModel>().SiteInstructions);
            }
            finally
            {
                // Restores the seeded values on the server for the tests that follow; a NULL
                // display order keeps type 3 off the tiles again.
                server.Execute("UPDATE ServiceDelivery_ServiceProfiles_EffectiveDates_Incidents SET DisplayOrder = NULL WHERE IncidentTypeId = 3");
                server.Execute("UPDATE ZumeroSites SET SiteInstructions = 'Patrol the car park every two hours. Reception keys are in the key safe.' WHERE SiteId = 501");
            }
        }

        [Fact]
        public void The_duty_button_stays_hidden_without_the_licence_or_with_service_delivery_not_allowed()
        {
            Start(_folder);
            Assert.True(ViewModel<HomePageViewModel>().ServiceButtonVisibility);
            // The change is expected to show only after the restart below, when the home page is
            // built again.
            Properties.SaveProperty("AllowService", false);
            try
            {
                Start(_folder);
                Assert.False(ViewModel<HomePageViewModel>().ServiceButtonVisibility);
            }
            finally
            {
                // Put back so later tests on the shared device still see the button.
                Properties.SaveProperty("AllowService", true);
            }

            // A second device, in a folder of its own, logs in with another PIN and answers no
            // login prompt; its user is expected to have no service-delivery licence.
            LogIn(Path.Combine(Path.GetTempPath(), "brivavan-duty-" + Guid.NewGuid().ToString("N")), "5678");

            // Properties now resolves from the new device's app, since LogIn replaced _host, and
            // no AllowService key was ever saved there.
            Assert.Equal("HomePage", Page);
            Assert.False(ViewModel<HomePageViewModel>().ServiceButtonVisibility);
            Assert.False(Properties.ContainsKey("AllowService"));
        }

        [Fact]
        public void Site_info_shows_the_sites_synced_details()
        {
            Duty();

            Do("tap SiteInfoButtonTapped");

            var site = ViewModel<SiteInfoPageViewModel>();
            // Values come from the back end's seed data as synced at login; the address lines are
            // joined with the platform's newline.
            Assert.Equal(("Harbour View Offices", "Harbour View Ltd", "100234", "02070000001"), (site.SiteName, site.CustomerName, site.Sin, site.Telephone));
            Assert.Equal(string.Join(Environment.NewLine, "12 Quay Street", "Dockside", "London", "E14 5AB"), site.Address);
        }

        [Fact]
        public void More_lists_every_incident_type_of_the_site_and_opens_a_new_report()
        {
            Duty();

            Do("tap MoreTapped");

            // More lists all three incident types, including Fire alarm, which has no tile; row 3
            // opens a new report for type 3.
            Assert.Equal(new[] { "Security breach", "Maintenance issue", "Fire alarm" }, Rows().Select(r => r.Split(" | ")[0]));
            Do("tap IncidentTypes 3");
            var report = ViewModel<IncidentReportPageViewModel>();
            Assert.Equal((3, true), (report.IncidentTypeId, report.IsNewReport));
        }

        [Fact]
        public void The_briefing_lists_the_days_book_with_a_reported_incident_and_its_confirmation_reaches_the_back_end()
        {
            Duty();
            using var server = ServerSite();
            int before = BriefingRows(server);
            try
            {
                // A GPS fix is set first, then an incident of type 3 is reported as In progress.
                // The wait lets the save finish so the Saved message is in the printed output.
                Do("gps 51.5055 -0.0235", "tap MoreTapped", "tap IncidentTypes 3", "set SubjectLine Smell of smoke", "set SelectedItem In progress");
                Assert.Contains(Text("Saved"), Do("tap SubmitButtonTapped", "wait 1"));
                // Two backs leave the report and the More list for the duty page, where tile 1 is
                // the briefing.
                Do("back", "back");

                Do("tap IncidentTypes 1");

                Assert.Equal("BriefingPage", Page);
                var book = ViewModel<BriefingPageViewModel>().DailyOccurrences.Select(o => $"{o.Title} | {o.Status}").ToList();
                // Assert.All with Contains checks that each entry is present, without fixing their
                // order or excluding other entries; the daily briefing has an empty status.
                Assert.All(new[] { "Daily briefing | ", "Night patrol | Completed", "Side gate found open | Closed", "Smell of smoke | In progress" }, entry => Assert.Contains(entry, book));
                Do("tap ConfirmBriefing");
                Assert.Equal("DutyPage", Page);
                // Confirming writes one briefing row for this duty to the server and returns to
                // the duty page.
                Assert.Equal(before + 1, BriefingRows(server));
            }
            finally
            {
                // Both the server's and the device's site databases lose the reported incident, so
                // other tests' books and counts stay as seeded. Logs are deleted first because
                // their delete finds incident ids through the incidents table, which must still
                // hold them.
                foreach (var db in new[] { server, new SQLiteConnection(Path.Combine(_folder, "site501.db3")) })
                {
                    using (db)
                    {
                        db.Execute("DELETE FROM ServiceDelivery_IncidentLogs WHERE IncidentId IN (SELECT Id FROM ServiceDelivery_Incidents WHERE Title = 'Smell of smoke')");
                        db.Execute("DELETE FROM ServiceDelivery_Incidents WHERE Title = 'Smell of smoke'");
                    }
                }
            }
        }

        [Fact]
        public void A_briefings_incident_opens_its_report_its_tour_the_tour_page_and_a_tour_without_history_an_alert()
        {
            // A tour with another employee, another duty and no tour log is added to the server
            // before the app starts, and removed in finally.
            var started = Guid.NewGuid().ToByteArray();
            using var server = ServerSite();
            server.Execute("INSERT INTO ServiceDelivery_Tour (Id, TourDefinitionId, DutyId, EmployeeId, StartDate) VALUES (?, ?, ?, 1002, ?)",
                started, Guid.Parse("b2000000-0000-4000-8000-000000000004").ToByteArray(), DutyId + 1000, Now(-5));
            try
            {
                Duty();
                Do("tap IncidentTypes 1");
                List<DailyOccurrence> book = ViewModel<BriefingPageViewModel>().DailyOccurrences;
                // FindIndex counts from 0 and taps count from 1, so an entry that is not found
                // gives row 0.
                string Row(Predicate<DailyOccurrence> entry) => $"DailyOccurrences {book.FindIndex(entry) + 1}";

                Do("tap " + Row(o => o.Title == "Night patrol"));
                Assert.Equal(("TourPage", "Night patrol"), (Page, ViewModel<TourPageViewModel>().Title));
                // The book lists every tour of the site's day, the other tests' too: the one started here has no history.
                Do("back", "tap " + Row(o => o.Id == new Guid(started)));
                // Tapping the tour with no history raises one dialog carrying the translated
                // no-history text instead of opening a page.
                Assert.Contains(Text("CannotFindAnyHistoryForThisType"), _host.Dialogs.Showing().Single().Text);
                Do("answer OK", "tap " + Row(o => o.Title == "Side gate found open"));

                Assert.Equal("IncidentReportPage", Page);
                // The seeded incident's Id, checked on the report it opens.
                Assert.Equal(Guid.Parse("3f2b8c1e-5d4a-4e6b-9a7c-1d2e3f4a5b6c"), ViewModel<IncidentReportPageViewModel>().IncidentId);
            }
            finally
            {
                server.Execute("DELETE FROM ServiceDelivery_Tour WHERE Id = ?", started);
            }
        }

        [Fact]
        public void A_confirmation_needs_a_location_fix_and_a_second_tap_adds_nothing()
        {
            Duty();
            Do("tap IncidentTypes 1");
            using var server = ServerSite();
            int before = BriefingRows(server);

            // Without a location fix the confirmation is refused with a message containing (660),
            // and nothing is written.
            Assert.Contains("(660)", Do("tap ConfirmBriefing"));
            Do("answer OK", "gps 51.5055 -0.0235");
            Assert.Equal(("BriefingPage", before), (Page, BriefingRows(server)));
            // Both taps run inside one queued action, so the second arrives before the loop runs
            // anything the first scheduled. Settle then drains the loop, and only one row may have
            // been added.
            _host.Loop.Enqueue(() =>
            {
                _runner.Execute("tap ConfirmBriefing");
                _runner.Execute("tap ConfirmBriefing");
            });
            _host.Settle();

            Assert.Equal(("DutyPage", before + 1), (Page, BriefingRows(server)));
        }

        /// <summary>
        /// The tile generator over a copy of the device's synced site database, changed as a later
        /// sync would change it.
        /// </summary>
        private static (DutyPageGridItemSourceGenerator, SQLiteConnection) Generator(string deviceFolder)
        {
            // A fresh folder holds a copy of the device's site file, so the tile tests' edits
            // never reach the device or the other tests.
            string folder = Path.Combine(Path.GetTempPath(), "brivavan-tiles-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            File.Copy(Path.Combine(deviceFolder, "site501.db3"), Path.Combine(folder, "site501.db3"));
            // The punch data fixes site 501, employee 1001 and this run's DutyId.
            var punch = new PunchResponseData { SiteCardId = "501", EmployeeId = 1001, DutyId = DutyId.ToString() };
            // As in the data service tests, unlisted members throw; this generator also needs the
            // punch data and a config with a theme colour.
            var config = SyncTests.Fake<IConfigurationManager>.Of((name, args) => name switch
            {
                "get_ZumeroUsername" => "site501",
                "GetCurrentAppPath" => Path.Combine(folder, (bool)args[0] ? "cache.db3" : "site501.db3"),
                "get_PunchResponseData" => punch,
                "get_Config" => new BrivaVanConfig { ThemeColours = new ThemeColours { BackgroundContrast = "#000000" } },
                _ => throw new NotSupportedException(name)
            });
            var data = new DataService(config, new AutoMapperWrapper(new LoggingService(), config));
            // The translator returns its first argument unchanged, so tile titles read as the keys
            // passed in.
            var translator = SyncTests.Fake<ITranslator>.Of((name, args) => args[0]);
            // FormRetriever gets only the config and the data service, with its other arguments
            // null. The caller disposes the returned connection.
            return (new DutyPageGridItemSourceGenerator(config, data, new FormRetriever(null, config, null, null, data, null), translator),
                new SQLiteConnection(Path.Combine(folder, "site501.db3")));
        }

        /// <summary>
        /// isDutyPage true gives the duty page's tiles, and false gives the More list's.
        /// </summary>
        private static string Tiles(DutyPageGridItemSourceGenerator generator, bool isDutyPage) =>
            string.Join(", ", generator.GetDutyPageGridItems(501, isDutyPage).Select(t => $"{t.IncidentTitle} {t.ExistingIncidentsCount}"));

        /// <summary>
        /// UTC time offset by the given minutes, negative for the past, as text; Now(-20) is twenty
        /// minutes ago.
        /// </summary>
        private static string Now(int minutes = 0) => DateTime.UtcNow.AddMinutes(minutes).ToString("yyyy-MM-dd HH:mm:ss.fff");

        [Fact]
        public void Tour_audit_form_and_incident_tiles_count_this_dutys_unfinished_work_and_open_incidents()
        {
            var (generator, site) = Generator(_folder);
            using (site)
            {
                Guid patrol = Guid.NewGuid(), done = Guid.NewGuid(), audit = Guid.NewGuid(), form = Guid.NewGuid();
                // Incidents are cleared so the counts depend only on the rows added below.
                site.Execute("DELETE FROM ServiceDelivery_Incidents");
                // Three tours for employee 1001: patrol, still open under this duty; done, ended
                // 40 minutes ago; and audit, left open a day ago under the previous duty.
                site.Execute("INSERT INTO ServiceDelivery_Tour (Id, TourDefinitionId, DutyId, EmployeeId, StartDate, EndDate) VALUES (?, ?, ?, 1001, ?, NULL), (?, ?, ?, 1001, ?, ?), (?, ?, ?, 1001, ?, NULL)",
                    patrol.ToByteArray(), Guid.Parse("b2000000-0000-4000-8000-000000000001").ToByteArray(), DutyId, Now(-20),
                    done.ToByteArray(), Guid.Parse("b2000000-0000-4000-8000-000000000002").ToByteArray(), DutyId, Now(-60), Now(-40),
                    audit.ToByteArray(), Guid.Parse("b2000000-0000-4000-8000-000000000003").ToByteArray(), DutyId - 1, Now(-1440));
                site.Execute("INSERT INTO ServiceDelivery_TourLog (Id, TourId, StateId, LastUpdated) VALUES (?, ?, 2, ?), (?, ?, 4, ?), (?, ?, 1, ?)",
                    Guid.NewGuid().ToByteArray(), patrol.ToByteArray(), Now(-10), Guid.NewGuid().ToByteArray(), done.ToByteArray(), Now(-40),
                    Guid.NewGuid().ToByteArray(), audit.ToByteArray(), Now(-1440));
                // One form submission of this duty, with one log row.
                site.Execute("INSERT INTO ServiceDelivery_FormSubmissions (SubmissionId, PublishedId, DutyId, EmployeeId, StartDate) VALUES (?, ?, ?, 1001, ?)",
                    form.ToByteArray(), Guid.Parse("6d1f0a52-8c3b-4f7e-a9d2-3b5c7e9f1a24").ToByteArray(), DutyId, Now(-5));
                site.Execute("INSERT INTO ServiceDelivery_FormSubmissionsLog (Id, SubmissionId, StatusId, LogDateTime) VALUES (?, ?, 1, ?)", Guid.NewGuid().ToByteArray(), form.ToByteArray(), Now(-5));
                // Two incidents of type 3 at site 501, and one of type 1 at site 502.
                site.Execute("INSERT INTO ServiceDelivery_Incidents (Id, SiteId, IncidentTypeId, LastUpdated, Title) VALUES (?, 501, 3, ?, 'Alarm sounding'), (?, 501, 3, ?, 'Test alarm'), (?, 502, 1, ?, 'Elsewhere')",
                    Guid.NewGuid().ToByteArray(), Now(-3), Guid.NewGuid().ToByteArray(), Now(-2), Guid.NewGuid().ToByteArray(), Now(-1));

                // Only patrol counts toward Tours: done has an end date and audit belongs to
                // another duty. The form counts 1, and the two incident tiles count 0.
                Assert.Equal("Briefing 0, Tours 1, Audits 0, Forms 1, Security breach 0, Maintenance issue 0", Tiles(generator, true));
                // The More tiles count Fire alarm's two incidents; the incident at site 502 is not
                // counted.
                Assert.Equal("Security breach 0, Maintenance issue 0, Fire alarm 2", Tiles(generator, false));
            }
        }

        [Fact]
        public void Without_a_briefing_active_tours_or_profile_forms_only_the_favourite_incident_types_show()
        {
            var (generator, site) = Generator(_folder);
            using (site)
            {
                // With the briefing switched off in the profile, every tour definition inactive
                // and the profile's forms removed, only the incident type tiles remain.
                site.Execute("UPDATE ServiceDelivery_ServiceProfiles SET Briefing = 0");
                site.Execute("UPDATE ServiceDelivery_TourDefinition SET Inactive = 1");
                site.Execute("DELETE FROM ServiceDelivery_ServiceProfiles_EffectiveDates_Forms");
                site.Execute("DELETE FROM ServiceDelivery_Incidents");

                Assert.Equal("Security breach 0, Maintenance issue 0", Tiles(generator, true));
            }
        }
    }
}
