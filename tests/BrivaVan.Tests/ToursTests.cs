using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using BrivaVan.Data;
using BrivaVan.Host;
using BrivaVan.Interfaces;
using BrivaVan.Models;
using BrivaVan.Models.Sync;
using BrivaVan.ViewModels;
using Prism.Navigation;
using Prism.Ioc;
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
        private static readonly int DutyId = 9001000 + DateTime.UtcNow.DayOfYear;
        private static readonly string Photo = Path.Combine(AppContext.BaseDirectory, "backend", "seed", "logo.png");
        private readonly string _folder;
        private DeviceHost _host;
        private CommandRunner _runner;

        public ToursTests(LoggedInDevice device) => _folder = device.Folder;

        public class LoggedInDevice
        {
            public string Folder { get; } = Path.Combine(Path.GetTempPath(), "brivavan-tours-" + Guid.NewGuid().ToString("N"));

            public LoggedInDevice()
            {
                _ = BackEndServer.Url;
                var tests = new ToursTests(this);
                tests.Start();
                tests.Do("set ObnedorCode BRIVA01", "tap Authenticate", "set Pin 1234", "tap Login", "answer Yes", $"photo {Photo}", "tap TakeSelfie", "tap Submit");
                while (tests._host.Dialogs.Showing().Any(d => d.Answers.Contains("tap")))
                {
                    tests.Do("answer tap");
                }
            }
        }

        private void Start()
        {
            _host = DeviceHost.Start("App", _folder);
            _runner = new CommandRunner(_host);
        }

        /// <summary>The app started again, with a location fix, then the duty page's tile opened (2 tours, 3 audits).</summary>
        private void Tile(int tile)
        {
            Start();
            Do("gps 51.5055 -0.0235", "tap ServiceTapped", $"tap IncidentTypes {tile}");
        }

        /// <summary>The tours list opened and the named tour tapped.</summary>
        private void Tour(string name)
        {
            Tile(2);
            Do($"tap ToursGrouped {Rows().IndexOf(name) + 1}");
            Assert.Equal("TourPage", Page);
        }

        /// <summary>Runs the commands as typed, each to its end, and returns what the device printed.</summary>
        private string Do(params string[] commands)
        {
            var console = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try
            {
                foreach (string command in commands)
                {
                    _host.Loop.Enqueue(() => _runner.Execute(command));
                    _host.Settle();
                }
            }
            finally
            {
                Console.SetOut(console);
            }
            File.AppendAllText("/tmp/h12/test.log", output.ToString());
            return output.ToString();
        }

        private string Page => _host.TopPage()?.GetType().Name;

        private T ViewModel<T>() => (T)_host.TopPage().BindingContext;

        /// <summary>The names the page's list shows, across its groups.</summary>
        private List<string> Rows()
        {
            var list = _host.TopPage().Descendants().OfType<ListView>().Single();
            var groups = list.IsGroupingEnabled
                ? Enumerable.Range(0, list.TemplatedItems.Count).Select(g => (IEnumerable<Cell>)((ITemplatedItemsList<Cell>)list.TemplatedItems).GetGroup(g))
                : new[] { (IEnumerable<Cell>)list.TemplatedItems };
            return groups.SelectMany(g => g).Cast<TextCell>().Select(c => c.Text).ToList();
        }

        private string Text(string key) => _host.App.Container.Resolve<ITranslator>().GetValue(key);

        private SQLiteConnection Device() => new SQLiteConnection(Path.Combine(_folder, "site501.db3"));

        private static SQLiteConnection Server() => new SQLiteConnection(Path.Combine(BackEndServer.DataFolder, "sites", "site501.db3"));

        /// <summary>Alex's latest tour of the definition on this duty, in the database.</summary>
        private static byte[] LatestTour(SQLiteConnection db, string name) => db.ExecuteScalar<byte[]>(
            "SELECT Id FROM ServiceDelivery_Tour WHERE TourDefinitionName = ? AND DutyId = ? ORDER BY StartDate DESC LIMIT 1", name, DutyId);

        private static List<int> States(SQLiteConnection db, byte[] tour) => db.QueryScalars<int>("SELECT StateId FROM ServiceDelivery_TourLog WHERE TourId = ? ORDER BY LastUpdated", tour);

        /// <summary>The checkpoint logs of the tour: name, visited, reason, comment.</summary>
        private static List<string> Visits(SQLiteConnection db, byte[] tour) => db.Query<TourLog>(
            "SELECT TourLocationName AS LocationName, Visited, CAST(FailureReasonId AS TEXT) AS FailureReason, Comments FROM ServiceDelivery_TourLocationLog WHERE TourId = ? ORDER BY LastUpdated", tour)
            .Select(v => $"{v.LocationName} {v.Visited} {v.FailureReason} {v.Comments}".TrimEnd()).ToList();

        /// <summary>Runs the host's loop until the condition holds, up to the seconds given.</summary>
        private void WaitFor(Func<bool> condition, int seconds = 20)
        {
            var end = DateTime.UtcNow.AddSeconds(seconds);
            _host.Loop.RunUntil(() => condition() || DateTime.UtcNow > end);
            Assert.True(condition());
        }

        [Fact]
        public void A_patrol_starts_pauses_resumes_and_stops_with_a_reason_and_the_back_end_gets_it()
        {
            Tour("Night patrol");
            Do("tap StartOrPauseTour");
            Assert.Contains(Text("InvalidCode"), Do("scan nfc 0BADBADBAD"));
            Do("tap StartOrPauseTour");
            WaitFor(() => Page == "DutyPage");

            Tour("Night patrol");
            Do("tap StartOrPauseTour");
            Assert.Equal("icon-pause2", ViewModel<TourPageViewModel>().PlayPauseIcon);
            Do("set SelectedFailureReason Other");
            Assert.Equal("CommentsPage", Page);
            Assert.Contains(Text("FailureReasonRequiresComment"), Do("back"));
            Do("answer OK", "set SelectedFailureReason Access blocked");

            WaitFor(() => Page == "DutyPage");
            using var device = Device();
            byte[] tour = LatestTour(device, "Night patrol");
            Assert.Equal(new[] { 1, 2, 3, 4 }, States(device, tour));
            Assert.Equal(new[] { "Car park level 1 False 1", "Fire exit east False 1", "Reception False 1", "Side gate B False 1" }, Visits(device, tour).OrderBy(v => v));
            using var server = Server();
            WaitFor(() => States(server, tour).Count == 4);
            Assert.NotNull(server.ExecuteScalar<string>("SELECT EndDate FROM ServiceDelivery_Tour WHERE Id = ?", tour));
        }
    }
}
