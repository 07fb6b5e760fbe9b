/*
 * Runs patrol tours, checkpoint visits, audits, tour history and the notes pages of App through
 * the host, on one device folder shared by the whole class. The fixture LoggedInDevice starts the
 * app on it once and logs in; each fact then starts the app again on that folder, so stored login
 * and site data carry over. Do keeps everything the device prints in one StringWriter, which lets
 * Showing find toasts that are already gone. Results are checked on the pages, in the device's
 * site501 database and, after waiting for sync, in the back end's copy of the same database.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Acr.UserDialogs;
using BrivaVan.Data;
using BrivaVan.Host;
using BrivaVan.Interfaces;
using BrivaVan.Models;
using BrivaVan.Models.Sync;
using BrivaVan.ViewModels;
using Prism.Ioc;
using Prism.Navigation;
using SQLite;
using Xamarin.Forms;
using Xunit;

namespace BrivaVan.Tests
{
    /// <summary>
    /// Jobs 13, 14, 15, 31 and 32 (patrol tours, checkpoint visits, audits, tour history, notes)
    /// from the duty page, as the user does them on the host, then the rules they rest on. Alex
    /// (PIN 1234, duty 9001 at site 501) logs in once on one device, allowing service delivery;
    /// each test starts the app again on it. Each test that starts a tour ends it, so no tour of
    /// Alex's duty is left unfinished for the duty page's counts.
    /// </summary>
    public class ToursTests : IClassFixture<ToursTests.LoggedInDevice>
    {
        /// <summary>
        /// Computed once per run: on day 45 of the year it is 9001045. LatestTour filters on it, so
        /// tours logged under other days' numbers are not picked.
        /// </summary>
        private static readonly int DutyId = 9001000 + DateTime.UtcNow.DayOfYear;
        private readonly string _folder;
        /// <summary>
        /// Holds everything printed during the test; Do hands back only what its own commands
        /// added.
        /// </summary>
        private readonly StringWriter _printed = new StringWriter();
        private DeviceHost _host;
        private CommandRunner _runner;

        /// <summary>
        /// Each fact gets the fixture's folder, so all facts run on the one logged-in device.
        /// </summary>
        public ToursTests(LoggedInDevice device) => _folder = device.Folder;

        /// <summary>
        /// xUnit builds this once for the class before its first fact.
        /// </summary>
        public class LoggedInDevice
        {
            public string Folder { get; } = Path.Combine(Path.GetTempPath(), "brivavan-tours-" + Guid.NewGuid().ToString("N"));

            public LoggedInDevice()
            {
                _ = BackEndServer.Url;
                // A ToursTests is built on the fixture itself only to reuse Start and its host for
                // the login.
                var tests = new ToursTests(this);
                tests.Start();
                Phone.LogInAlex(tests._host, tests._runner);
            }
        }

        private void Start()
        {
            // A new host on the same folder, replacing the previous one; the stored login carries
            // over.
            _host = DeviceHost.Start("App", _folder);
            _runner = new CommandRunner(_host);
        }

        /// <summary>The app started again, with a location fix, then the duty page's tile opened (2 tours, 3 audits).</summary>
        private void Tile(int tile)
        {
            Start();
            // The fix is given before the duty page opens. Tile numbers are 1-based rows of
            // IncidentTypes: 2 opens the tours list and 3 the audits.
            Do("gps 51.5055 -0.0235", "tap ServiceTapped", $"tap IncidentTypes {tile}");
        }

        /// <summary>The tours list opened and the named tour tapped.</summary>
        private void Tour(string name)
        {
            Tile(2);
            // Row commands are 1-based; a name not in the list gives IndexOf -1, tap 0, and the
            // TourPage assert fails.
            Do($"tap ToursGrouped {Rows().IndexOf(name) + 1}");
            Assert.Equal("TourPage", Page);
        }

        /// <summary>Runs the commands as typed, each to its end, and returns what the device printed.</summary>
        private string Do(params string[] commands)
        {
            // The position before these commands, so only their output is returned.
            int from = _printed.GetStringBuilder().Length;
            Printing(() =>
            {
                foreach (string command in commands)
                {
                    // Each command is queued and settled before the next, so later commands see
                    // the pages the earlier ones opened.
                    _host.Loop.Enqueue(() => _runner.Execute(command));
                    _host.Settle();
                }
            });
            return _printed.ToString().Substring(from);
        }

        /// <summary>Runs the action with what the device prints (its toasts too) kept in _printed.</summary>
        private void Printing(Action action)
        {
            var console = Console.Out;
            // Console output goes to _printed only while the action runs; finally puts the console
            // back even if it throws.
            Console.SetOut(_printed);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(console);
            }
        }

        private string Page => _host.TopPage()?.GetType().Name;

        private T ViewModel<T>() => (T)_host.TopPage().BindingContext;

        /// <summary>The names the page's list shows, across its groups.</summary>
        private List<string> Rows()
        {
            // Single throws unless the page has exactly one ListView.
            var list = _host.TopPage().Descendants().OfType<ListView>().Single();
            // A grouped list is read group by group, and an ungrouped one as a single group of all
            // its cells.
            var groups = list.IsGroupingEnabled
                ? Enumerable.Range(0, list.TemplatedItems.Count).Select(g => (IEnumerable<Cell>)((ITemplatedItemsList<Cell>)list.TemplatedItems).GetGroup(g))
                : new[] { (IEnumerable<Cell>)list.TemplatedItems };
            // Every cell is taken as a TextCell; another cell type makes the cast throw.
            return groups.SelectMany(g => g).Cast<TextCell>().Select(c => c.Text).ToList();
        }

        private string Text(string key) => _host.App.Container.Resolve<ITranslator>().GetValue(key);

        /// <summary>
        /// The app's own database in the device folder; callers dispose it.
        /// </summary>
        private SQLiteConnection Device() => new SQLiteConnection(Path.Combine(_folder, "site501.db3"));

        private static SQLiteConnection Server() => new SQLiteConnection(Path.Combine(BackEndServer.DataFolder, "sites", "site501.db3"));

        /// <summary>Alex's latest tour of the definition on this duty, in the database.</summary>
        private static byte[] LatestTour(SQLiteConnection db, string name) => db.ExecuteScalar<byte[]>(
            "SELECT Id FROM ServiceDelivery_Tour WHERE TourDefinitionName = ? AND DutyId = ? ORDER BY StartDate DESC LIMIT 1", name, DutyId);

        /// <summary>
        /// State ids in the order they were logged; the asserts below read 1 as start, 2 pause, 3
        /// resume and 4 stop.
        /// </summary>
        private static List<int> States(SQLiteConnection db, byte[] tour) => db.QueryScalars<int>("SELECT StateId FROM ServiceDelivery_TourLog WHERE TourId = ? ORDER BY LastUpdated", tour);

        /// <summary>The checkpoint logs of the tour: name, visited, reason, comment.</summary>
        private static List<string> Visits(SQLiteConnection db, byte[] tour) => db.Query<TourLog>(
            "SELECT TourLocationName AS LocationName, Visited, CAST(FailureReasonId AS TEXT) AS FailureReason, Comments FROM ServiceDelivery_TourLocationLog WHERE TourId = ? ORDER BY LastUpdated", tour)
            .Select(v => $"{v.LocationName} {v.Visited} {v.FailureReason} {v.Comments}".TrimEnd()).ToList();

        /// <summary>Runs the host's loop until the condition holds, up to the seconds given.</summary>
        private void WaitFor(Func<bool> condition, int seconds = 20)
        {
            // A wall-clock limit, unlike ManagerAppTests' counted loop rounds.
            var end = DateTime.UtcNow.AddSeconds(seconds);
            // Run under Printing, so toasts shown while waiting still land in _printed for
            // Showing.
            Printing(() => _host.Loop.RunUntil(() => condition() || DateTime.UtcNow > end));
            Assert.True(condition());
        }

        /// <summary>The checkpoints' tags: an NFC tag, or a QR code read through the tour page's scanner.</summary>
        private static readonly Dictionary<string, string> Tags = new Dictionary<string, string>
        {
            ["Reception"] = "nfc 04A1B2C3D4E5F6",
            ["Fire exit east"] = "qr HVO-FIRE-EAST",
            ["Side gate B"] = "qr HVO-GATE-B",
            ["Car park level 1"] = "nfc 04D4E5F6A7B8C9",
        };

        /// <summary>Scans the checkpoint's tag on the page shown.</summary>
        private void Scan(string checkpoint)
        {
            string tag = Tags[checkpoint];
            // A QR tag must be read through the scanner page, so the scan waits until that page is
            // up.
            if (tag.StartsWith("qr"))
            {
                Do("tap ScanQr");
                WaitFor(() => Page == "ScannerPage");
            }
            Do("scan " + tag);
        }

        /// <summary>Whether the device has shown the text (a toast, or a dialog still open).</summary>
        private bool Showing(string text) => _printed.ToString().Contains(text) || _host.Dialogs.Showing().Any(d => d.Text.Contains(text));

        /// <summary>
        /// Checkpoint names in the order the page lists them.
        /// </summary>
        private static List<string> Names(IEnumerable<TourLocation> locations) => locations.Select(l => l.Name).ToList();

        [Fact]
        public void A_patrol_starts_pauses_resumes_and_stops_with_a_reason_and_the_back_end_gets_it()
        {
            Tour("Night patrol");
            // A start without a location fix leaves the tour as it was, so the next tap starts it.
            _host.Geolocator.IsGeolocationEnabled = false;
            // With geolocation off the start only shows a dialog, answered OK, and the tour stays
            // as it was.
            Do("tap StartOrPauseTour", "answer OK");
            _host.Geolocator.IsGeolocationEnabled = true;
            Do("tap StartOrPauseTour");
            // A tag that belongs to no checkpoint prints InvalidCode.
            Assert.Contains(Text("InvalidCode"), Do("scan nfc 0BADBADBAD"));
            Do("tap StartOrPauseTour");
            // After start and pause the app returns to the duty page.
            WaitFor(() => Page == "DutyPage");

            Tour("Night patrol");
            Do("tap StartOrPauseTour");
            // The next start resumes the tour, and the pause icon shows it is running.
            Assert.Equal("icon-pause2", ViewModel<TourPageViewModel>().PlayPauseIcon);
            Do("set SelectedFailureReason Other");
            Assert.Equal("CommentsPage", Page);
            // Leaving the comments page without a comment for "Other" prints
            // FailureReasonRequiresComment.
            Assert.Contains(Text("FailureReasonRequiresComment"), Do("back"));
            // "Access blocked" needs no comment, and choosing it stops the tour.
            Do("answer OK", "set SelectedFailureReason Access blocked");

            WaitFor(() => Page == "DutyPage");
            using var device = Device();
            byte[] tour = LatestTour(device, "Night patrol");
            // Start, pause, resume and stop, each logged once and in that order.
            Assert.Equal(new[] { 1, 2, 3, 4 }, States(device, tour));
            // Every checkpoint was logged not visited with reason 1; sorted, so the order they
            // were logged in doesn't matter.
            Assert.Equal(new[] { "Car park level 1 False 1", "Fire exit east False 1", "Reception False 1", "Side gate B False 1" }, Visits(device, tour).OrderBy(v => v));
            using var server = Server();
            WaitFor(() => States(server, tour).Count == 4);
            // The server's tour row has an end date once its four state logs have arrived.
            Assert.NotNull(server.ExecuteScalar<string>("SELECT EndDate FROM ServiceDelivery_Tour WHERE Id = ?", tour));
        }

        [Fact]
        public void A_random_touch_and_go_tour_keeps_its_order_and_each_scan_in_turn_saves_the_visit_until_it_completes()
        {
            Tour("Perimeter check");
            Do("tap StartOrPauseTour");
            WaitFor(() => ViewModel<TourPageViewModel>().StopButtonVisibility);
            // The order the app chose when the tour started.
            List<string> order = Names(ViewModel<TourPageViewModel>().TourLocations);

            Tour("Perimeter check");
            // Opening the tour again shows the same order.
            Assert.Equal(order, Names(ViewModel<TourPageViewModel>().TourLocations));
            Scan(order[1]);
            // Scanning the second checkpoint first is refused with NotAccessible and logs nothing,
            // so the loop below starts from the first.
            WaitFor(() => Showing(order[1] + " " + Text("NotAccessible")));
            using var device = Device();
            byte[] tour = LatestTour(device, "Perimeter check");
            for (int i = 0; i < order.Count; i++)
            {
                Scan(order[i]);
                // Each in-turn scan adds exactly one visit log before the next scan.
                WaitFor(() => Visits(device, tour).Count == i + 1);
            }

            WaitFor(() => Page == "DutyPage");
            // Visited, with an empty reason (hence the double space) and the comment
            // TourTouchAndGo.
            Assert.Equal(order.Select(name => name + " True  TourTouchAndGo"), Visits(device, tour));
            // Only start and completion: the last scan ended the tour with no pause.
            Assert.Equal(new[] { 1, 4 }, States(device, tour));
            using var server = Server();
            WaitFor(() => States(server, tour).Count == 2 && Visits(server, tour).Count == 3);
        }

        [Fact]
        public void A_checkpoint_is_visited_with_a_comment_and_a_photo_and_the_next_not_visited_with_a_reason()
        {
            Tour("Night patrol");
            Do("tap StartOrPauseTour");
            WaitFor(() => ViewModel<TourPageViewModel>().StopButtonVisibility);
            Scan("Fire exit east");
            // Scanning "Fire exit east" here opens NotesPage, and back returns to the tour.
            WaitFor(() => Page == "NotesPage");
            Do("back");
            Scan("Reception");
            WaitFor(() => Page == "TourLocationPage");

            Do("tap NavigateToCommentsPage", "set Comment Key safe checked", "back", "tap NavigateToPhotosCollection");
            Assert.Equal("PhotosCollectionPage", Page);
            // No loading indicator is left up when the photos page opens.
            Assert.Null(((UserDialogsImpl)UserDialogs.Instance).CurrentLoading);
            Do($"photo {Phone.Photo}", "tap TakePhoto", "back");
            // One photo taken and counted on the checkpoint's page.
            Assert.Equal(1, ViewModel<TourLocationPageViewModel>().PhotoCount);
            Do("tap CreateIncident");
            Assert.Equal("IncidentTypesListPage", Page);
            var incidentTypes = ViewModel<IncidentTypesListPageViewModel>();
            // Reads the page's private fields by reflection, since they are not public.
            Guid Field(string name) => (Guid)typeof(IncidentTypesListPageViewModel).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(incidentTypes);
            // The incident would be raised at the checkpoint being visited.
            Assert.Equal(Guid.Parse("a1000000-0000-4000-8000-000000000003"), Field("_locationId"));
            Do("back", "tap SaveButtonTapped");
            WaitFor(() => Page == "TourPage");
            Scan("Fire exit east");
            WaitFor(() => Page == "TourLocationPage");
            // Not visited with no reason chosen is refused with FailureReasonRequired.
            Do("set IsVisited false", "tap SaveButtonTapped");
            Assert.True(Showing(Text("FailureReasonRequired")));
            Do("answer OK", "set SelectedFailureReason Access blocked", "tap SaveButtonTapped");
            WaitFor(() => Page == "TourPage");

            using var device = Device();
            byte[] tour = LatestTour(device, "Night patrol");
            // The incident page held the tour that is now newest on the device.
            Assert.Equal(tour, Field("_tourId").ToByteArray());
            // Reception visited with its comment, then Fire exit east not visited with reason 1,
            // in the order they were saved.
            Assert.Equal(new[] { "Reception True  Key safe checked", "Fire exit east False 1" }, Visits(device, tour));
            using var server = Server();
            // Both visit logs and the one photo's media log have reached the back end.
            WaitFor(() => Visits(server, tour).Count == 2 && server.ExecuteScalar<int>("SELECT COUNT(*) FROM ServiceDelivery_TourLocationMediaLog m JOIN ServiceDelivery_TourLocationLog l ON l.Id = m.LocationLogId WHERE l.TourId = ?", tour) == 1);
            // Ends the tour with a reason, so the duty page's counts see no open tour.
            Do("set SelectedFailureReason Access blocked");
            WaitFor(() => Page == "DutyPage");
        }

        [Fact]
        public void An_audit_skips_a_point_with_a_reason_and_its_comment_and_completes_with_the_last_check()
        {
            Tile(3);
            Do("tap AuditsGrouped 1");
            Assert.Equal("AuditPage", Page);
            _host.Geolocator.IsGeolocationEnabled = false;
            // Without a fix the audit doesn't start, as with tours.
            Do("tap StartOrPauseTour", "answer OK");
            _host.Geolocator.IsGeolocationEnabled = true;
            Do("tap StartOrPauseTour");
            WaitFor(() => ViewModel<AuditPageViewModel>().StopButtonVisibility);
            Scan("Fire exit east");
            WaitFor(() => Page == "AuditLocationPage");
            Do("set IsVisited false", "tap SaveButtonTapped");
            Assert.True(Showing(Text("FailureReasonRequired")));
            Do("answer OK", "set SelectedFailureReason Not applicable today");
            // This reason opens the comments page at once.
            Assert.Equal("CommentsPage", Page);
            Do("set Comment Exit boarded for works", "back", "tap SaveButtonTapped");
            WaitFor(() => Page == "AuditPage");
            Scan("Reception");
            WaitFor(() => Page == "AuditLocationPage");
            Do("tap SaveButtonTapped");

            WaitFor(() => Page == "DutyPage");
            using var device = Device();
            byte[] audit = LatestTour(device, "Fire safety audit");
            // The skipped point carries reason 5 and its comment; saving the last check completed
            // the audit, logged as start and completion only.
            Assert.Equal(new[] { "Fire exit east False 5 Exit boarded for works", "Reception True" }, Visits(device, audit));
            Assert.Equal(new[] { 1, 4 }, States(device, audit));
            using var server = Server();
            WaitFor(() => States(server, audit).Count == 2 && Visits(server, audit).Count == 2);
        }

        [Fact]
        public void The_tour_history_page_lists_the_logs_of_the_tour_it_is_handed_newest_first()
        {
            Start();
            // Logs of a tour seeded on the device, read through the app's data service.
            var logs = DependencyService.Get<IDataService>().GetTourLogs(Guid.Parse("8a7b6c5d-4e3f-4a2b-9c1d-0e9f8a7b6c5d"));
            Do("tap ServiceTapped");
            // The page is opened directly with the logs as a parameter, the way a caller hands
            // them over.
            _host.Loop.Enqueue(() => _host.App.Container.Resolve<INavigationService>().NavigateAsync("TourHistoryPage", new NavigationParameters { { "TourLogs", logs } }));
            _host.Settle();

            Assert.Equal("TourHistoryPage", Page);
            // Newest first; rows with a status show it, and checkpoint rows show their location
            // name.
            Assert.Equal(new[] { "Completed", "Car park level 1", "Side gate B", "Fire exit east", "Reception", "Started" },
                ViewModel<TourHistoryPageViewModel>().Logs.Select(l => l.Status ?? l.LocationName));
        }

        [Fact]
        public void The_notes_page_shows_the_notes_of_the_tour_the_checkpoint_the_audit_and_the_form()
        {
            Tour("Night patrol");
            Do("tap NavigateToNotes");
            // From the tour page only the tour's note is shown, with no second note.
            Assert.Equal(("Report any open door as an incident.", (string)null), (ViewModel<NotesPageViewModel>().NoteOne, ViewModel<NotesPageViewModel>().NoteTwo));
            Do("back", "tap TourLocations 1");
            // From a checkpoint its own note is added after the tour's.
            Assert.Equal(("Report any open door as an incident.", "Key safe behind the desk"), (ViewModel<NotesPageViewModel>().NoteOne, ViewModel<NotesPageViewModel>().NoteTwo));

            Tile(3);
            Do("tap AuditsGrouped 1", "tap NavigateToNotes");
            Assert.Equal("Test each call point with the key.", ViewModel<NotesPageViewModel>().NoteOne);

            Tour("Car park check");
            Do("tap StartOrPauseTour");
            WaitFor(() => ViewModel<TourPageViewModel>().StopButtonVisibility);
            Scan("Car park level 1");
            WaitFor(() => Page == "TourLocationPage");
            Do("tap NavigateToForm");
            Assert.Equal("FormPage", Page);
            // The form opened from the checkpoint belongs to the tour just started.
            Assert.Equal(LatestTour(Device(), "Car park check"), ViewModel<FormPageViewModel>().Form.TourId.Value.ToByteArray());
            Do("tap NavigateToNotes");
            Assert.Equal("Check the patrol vehicle before use.", ViewModel<NotesPageViewModel>().NoteOne);
            // Back three times to the tour page, then a reason ends the tour.
            Do("back", "back", "back", "set SelectedFailureReason Access blocked");
            WaitFor(() => Page == "DutyPage");
        }

        [Fact]
        public void A_tours_duration_is_its_running_time_in_whole_minutes_without_its_pauses()
        {
            Start();
            var start = DateTime.UtcNow.Date.AddHours(1);
            ServiceDelivery_TourLog Log(int state, double minutes) => new ServiceDelivery_TourLog { StateId = state, LastUpdated = start.AddMinutes(minutes) };

            var data = DependencyService.Get<IDataService>();

            // Logs given out of order. Taken by time: running 0–10 (10 min) plus 25–40.5 (15.5
            // min) is 25.5, reported as 25 whole minutes.
            Assert.Equal(25, data.CalculateTourDuration(new[] { Log(4, 40.5), Log(1, 0), Log(2, 10), Log(3, 25) }));
            // With only a start there is no duration.
            Assert.Null(data.CalculateTourDuration(new[] { Log(1, 0) }));
        }
    }
}
