/*
 * Drives the incident screens through a host device by typed commands, then checks view models,
 * files and the device's and back end's site databases. xUnit builds LoggedInDevice once per
 * class: it makes one data folder, starts the app on it and logs the test employee in. Every test
 * then starts the app again on that same folder, so registration and login carry over and each
 * test begins on the home page. Do and Run queue work on the host's loop, wait until it settles,
 * and return what was printed, which is where toasts appear. Dispose runs after each test and
 * deletes what the test wrote.
 */
using System;
using System.IO;
using System.Linq;
using BrivaVan.Data;
using BrivaVan.Host;
using BrivaVan.Interfaces;
using BrivaVan.Models;
using BrivaVan.Settings;
using BrivaVan.ViewModels;
using Prism.Ioc;
using Prism.Navigation;
using SkiaSharp;
using SQLite;
using Xunit;

namespace BrivaVan.Tests
{
    /// <summary>
    /// Jobs 16, 17 and 20: incidents reported and updated from the duty page, incident types of a
    /// checkpoint, photos taken, deleted and drawn on; then the rules they rest on. Alex (PIN 1234,
    /// employee 1001 at site 501) logs in once on one device, allowing service delivery; each test
    /// starts the app again on it. What a test writes is taken out of the device's and the back
    /// end's site databases afterwards.
    /// </summary>
    public class IncidentTests : IClassFixture<IncidentTests.LoggedInDevice>, IDisposable
    {
        /// <summary>
        /// Location id that the scanned gate code is expected to resolve to, and the checkpoint
        /// passed in the tour test; its title is asserted as "Side gate B".
        /// </summary>
        private static readonly Guid SideGate = Guid.Parse("a1000000-0000-4000-8000-000000000005");
        /// <summary>
        /// Incident id expected when the type's tile finds exactly one open incident and opens it.
        /// </summary>
        private static readonly Guid Lift = Guid.Parse("d4000000-0000-4000-8000-000000000001");
        /// <summary>
        /// Comes from the shared fixture, so every test in the class writes into the same device
        /// folder.
        /// </summary>
        private readonly string _folder;
        /// <summary>
        /// Replaced on every Start; a host from an earlier start is not used after a new one is
        /// made.
        /// </summary>
        private DeviceHost _host;
        /// <summary>
        /// Bound to the host it was made with, so it is rebuilt together with _host.
        /// </summary>
        private CommandRunner _runner;

        /// <summary>
        /// Keeps only the fixture's folder; the app is not started here but in each test, through
        /// Duty or Start.
        /// </summary>
        public IncidentTests(LoggedInDevice device) => _folder = device.Folder;

        public class LoggedInDevice
        {
            /// <summary>
            /// A new folder per run, so the first start finds an unregistered device.
            /// </summary>
            public string Folder { get; } = Path.Combine(Path.GetTempPath(), "brivavan-incident-" + Guid.NewGuid().ToString("N"));

            public LoggedInDevice()
            {
                // BackEndServer.Url is read only for its getter's effect, before the device's
                // first request; the value itself is discarded.
                _ = BackEndServer.Url;
                // A throwaway test instance over this fixture lends its Start and private fields,
                // so the login runs on the host and runner that Start made.
                var tests = new IncidentTests(this);
                tests.Start();
                Phone.LogInAlex(tests._host, tests._runner);
            }
        }

        private void Start()
        {
            // From the second start on, the folder already holds the registration and login, so
            // the app does not open on registration again.
            _host = DeviceHost.Start("App", _folder);
            _runner = new CommandRunner(_host);
        }

        /// <summary>The app started again on the home page, the device placed, then the duty page opened.</summary>
        private void Duty()
        {
            // Each call makes a new host and runner; results read from an earlier start are stale
            // after it.
            Start();
            // The start's last step (to the home page) may still be on its way while a toast shows.
            Do("wait 1", "gps 51.5055 -0.0235", "tap ServiceTapped");
            Assert.Equal("DutyPage", Page);
        }

        /// <summary>
        /// Runs the commands as typed, each to its end, and returns what the device printed. A save
        /// waits half a second before it starts, so a wait follows each submit.
        /// </summary>
        private string Do(params string[] commands) => Phone.Do(_host, _runner, commands);

        /// <summary>
        /// For steps the command language cannot express, such as navigation with parameters.
        /// </summary>
        private string Run(Action action) => Phone.Run(_host, action);

        private string Page => _host.TopPage()?.GetType().Name;

        /// <summary>
        /// A direct cast: if another page is on top, the test fails here with an
        /// InvalidCastException.
        /// </summary>
        private T ViewModel<T>() => (T)_host.TopPage().BindingContext;

        /// <summary>
        /// Expected texts go through the app's translator, so assertions follow whatever language
        /// the app resolves.
        /// </summary>
        private string Text(string key) => _host.App.Container.Resolve<ITranslator>().GetValue(key);

        /// <summary>
        /// A new connection on every call; each caller disposes it with using.
        /// </summary>
        private static SQLiteConnection ServerSite() => new SQLiteConnection(Path.Combine(BackEndServer.DataFolder, "sites", "site501.db3"));

        /// <summary>
        /// The device keeps its site database at the root of its data folder, the back end under
        /// sites.
        /// </summary>
        private SQLiteConnection DeviceSite() => new SQLiteConnection(Path.Combine(_folder, "site501.db3"));

        /// <summary>Alex's incidents and logs, and the back office's test rows, out of both site databases.</summary>
        public void Dispose()
        {
            // Both databases are cleaned with the same statements, and each connection is disposed
            // at the end of its pass.
            foreach (var db in new[] { ServerSite(), DeviceSite() })
            {
                using (db)
                {
                    // Media rows are found through the ids of the employee's logs, so this must
                    // run before those logs are deleted; afterwards the subquery would match
                    // nothing and the media rows would stay.
                    db.Execute("DELETE FROM ServiceDelivery_IncidentLogs_Media WHERE LogId IN (SELECT Id FROM ServiceDelivery_IncidentLogs WHERE EmployeeId = 1001)");
                    // The comment match also removes the log seeded on the back end under employee
                    // 1002 by the list test.
                    db.Execute("DELETE FROM ServiceDelivery_IncidentLogs WHERE EmployeeId = 1001 OR Comments = 'Drips into the sink.'");
                    // The title match removes that test's seeded incident, which also belongs to
                    // employee 1002.
                    db.Execute("DELETE FROM ServiceDelivery_Incidents WHERE EmployeeId = 1001 OR Title = 'Leaking tap'");
                }
            }
        }

        [Fact]
        public void A_new_report_with_comment_scanned_location_photo_and_video_reaches_the_back_end_with_its_photo()
        {
            Duty();
            Do("tap MoreTapped", "tap IncidentTypes 2");
            // One open incident of the type: the tile opens it, and it is Sam's.
            Assert.Equal(Lift, ViewModel<IncidentReportPageViewModel>().IncidentId);
            // The dialog text is split at " | " and only its second part, the message, is
            // compared.
            Assert.Equal(Text("ShareIncidentAlert"), _host.Dialogs.Showing().Single().Text.Split(" | ")[1]);
            // Yes closes the share alert; CreateNewIncident then turns the same view model into a
            // new report, which is read again below.
            Do("answer Yes", "tap CreateNewIncident");

            var report = ViewModel<IncidentReportPageViewModel>();
            // An empty id together with IsNewReport marks a report not saved yet, and its status
            // starts as Open.
            Assert.Equal((Guid.Empty, true, "Open"), (report.IncidentId, report.IsNewReport, report.SelectedItem.Name));
            // In order: title, comment page and back, QR scan of the gate code, one photo from the
            // photo page and back, then a video from the report with its alert answered, giving
            // the 1 photo and 1 video asserted below.
            Do("set SubjectLine Water on the floor", "tap NavigateToCommentsPage", "set Comment Below the boiler", "back",
                "tap ScanQr", "scan qr HVO-GATE-B", "tap NavigateToPhotosCollection", $"photo {Phone.Photo}", "tap TakePhoto", "back",
                $"photo {Phone.Photo}", "tap TakeVideo", "answer OK");
            Assert.Equal(("Side gate B", 1, 1), (report.LocationTitle, report.PhotoCount, report.VideoCount));
            // The toast is caught in Do's output; "wait 1" covers the half-second delay before the
            // save starts.
            Assert.Contains(Text("Saved"), Do("tap SubmitButtonTapped", "wait 1"));

            // After the save the report counts as existing and its photos have left the device:
            // the count is 0 and the local photo folder is empty.
            Assert.Equal((IncidentCondition.Existing, 0), (report.Condition, report.PhotoCount));
            Assert.Empty(Directory.GetFiles(Path.Combine(_folder, "incident_photos")));
            using var server = ServerSite();
            // Ids are stored as 16-byte blobs; ToByteArray and new Guid(byte[]) use the same byte
            // order, so an id survives the round trip.
            var incident = report.IncidentId.ToByteArray();
            Assert.Equal(("Water on the floor", 2, SideGate), (server.ExecuteScalar<string>("SELECT Title FROM ServiceDelivery_Incidents WHERE Id = ?", incident),
                server.ExecuteScalar<int>("SELECT IncidentTypeId FROM ServiceDelivery_Incidents WHERE Id = ?", incident),
                new Guid(server.ExecuteScalar<byte[]>("SELECT LocationId FROM ServiceDelivery_Incidents WHERE Id = ?", incident))));
            Assert.Equal("Below the boiler", server.ExecuteScalar<string>("SELECT Comments FROM ServiceDelivery_IncidentLogs WHERE IncidentId = ?", incident));
            // The photo is found through the incident's log, joining media rows to logs by LogId.
            string photo = server.ExecuteScalar<string>("SELECT m.FileName FROM ServiceDelivery_IncidentLogs_Media m JOIN ServiceDelivery_IncidentLogs l ON l.Id = m.LogId WHERE l.IncidentId = ?", incident);
            Assert.StartsWith("tg_maintenanceissue_", photo);
            // Decoding shows the uploaded blob is a readable image; a failed decode returns null
            // and the width check then fails the test as well.
            using var uploaded = SKBitmap.Decode(Path.Combine(BackEndServer.DataFolder, "blobs", "incidents", photo));
            Assert.True(uploaded.Width > 0);

            // Once saved, the type's form opens for the incident.
            Do("wait 2", "tap NavigateToForm");
            Assert.Equal(("FormPage", report.IncidentId), (Page, ViewModel<FormPageViewModel>().Form.IncidentId));
        }

        [Fact]
        public void An_open_incident_from_the_list_takes_a_later_status_and_comment_and_its_history_lists_its_logs()
        {
            // A fresh id per run, so repeated runs never collide; Dispose removes the row by its
            // title.
            var tap = Guid.NewGuid().ToByteArray();
            using (var server = ServerSite())
            {
                // Written only on the back end, by employee 1002, with a time one hour back in the
                // text form stored there; the device sees it only after the SyncDb tap.
                server.Execute("INSERT INTO ServiceDelivery_Incidents (Id, DutyId, SiteId, EmployeeId, IncidentTypeId, LastUpdated, Title) VALUES (?, 1, 501, 1002, 2, ?, 'Leaking tap')",
                    tap, DateTime.UtcNow.AddHours(-1).ToString("yyyy-MM-dd HH:mm:ss.fff"));
                server.Execute("INSERT INTO ServiceDelivery_IncidentLogs (Id, IncidentId, LastUpdated, Comments, StatusId, EmployeeId) VALUES (?, ?, ?, 'Drips into the sink.', 1, 1002)",
                    Guid.NewGuid().ToByteArray(), tap, DateTime.UtcNow.AddHours(-1).ToString("yyyy-MM-dd HH:mm:ss.fff"));
            }
            Duty();
            Do("tap SyncDb", "tap IncidentTypes 6");

            Assert.Equal("IncidentsListPage", Page);
            // Titles are sorted before comparing, so the order of the list does not matter.
            Assert.Equal(new[] { "Leaking tap", "Lift 2 out of order" }, ViewModel<IncidentsListPageViewModel>().Incidents.Select(i => i.Title).OrderBy(t => t));
            // Yes answers the alert shown when the chosen incident opens.
            Do("set SelectedIncident Leaking tap", "tap IncidentTapped", "answer Yes");
            var report = ViewModel<IncidentReportPageViewModel>();
            Assert.Equal(("Leaking tap", "Open"), (report.SubjectLine, report.SelectedItem.Name));
            Assert.Equal(new[] { "Open", "In progress", "Closed", "Note" }, report.Statuses.Select(s => s.Name));
            // Note is picked as the status, and the wait covers the save's delay.
            Do("set SelectedItem Note", "tap NavigateToCommentsPage", "set Comment Engineer booked for Monday", "back", "tap SubmitButtonTapped", "wait 1");

            // A note leaves the report; the list and its report open again on the incident.
            Assert.Equal("IncidentsListPage", Page);
            Do("set SelectedIncident Leaking tap", "tap IncidentTapped", "tap NavigateToHistory");
            // Newest first: the Note just written, then the seeded Open log.
            Assert.Equal(new[] { "Note | Engineer booked for Monday", "Open | Drips into the sink." },
                ViewModel<IncidentHistoryPageViewModel>().Logs.Select(l => $"{l.Status} | {l.Comments}"));
            using var site = ServerSite();
            // The log written by employee 1001 reached the back end with the status id of the Note
            // that was picked.
            Assert.Equal(4, site.ExecuteScalar<int>("SELECT StatusId FROM ServiceDelivery_IncidentLogs WHERE IncidentId = ? AND EmployeeId = 1001", tap));
        }

        [Fact]
        public void A_type_picked_at_a_tour_checkpoint_opens_a_new_report_at_that_location_in_that_tour_whose_list_shows_it()
        {
            var tour = Guid.Parse("8a7b6c5d-4e3f-4a2b-9c1d-0e9f8a7b6c5d");
            Duty();
            // As the checkpoint page does (TourLocationPageViewModel.NavigateToSelectIncidentType).
            Run(async () => await _host.App.Container.Resolve<INavigationService>().NavigateAsync("IncidentTypesListPage",
                new NavigationParameters { { "TourId", tour }, { "LocationId", SideGate } }));
            // Only these three types are offered at this checkpoint of the tour.
            Assert.Equal(new[] { "Security breach", "Maintenance issue", "Fire alarm" }, ViewModel<IncidentTypesListPageViewModel>().IncidentTypes.Select(t => t.TranslatedTitle));

            Do("tap IncidentTypes 3");
            var report = ViewModel<IncidentReportPageViewModel>();
            // Type and location come from the navigation parameters, and the location's arrow is
            // hidden.
            Assert.Equal((3, "Side gate B", false), (report.IncidentTypeId, report.LocationTitle, report.LocationArrowVisibility));
            Do("set SubjectLine Alarm at the gate", "tap SubmitButtonTapped", "wait 1");

            // Saving a new report started from a checkpoint returns to the duty page.
            Assert.Equal("DutyPage", Page);
            using var site = DeviceSite();
            // Single fails the test unless exactly one row has the report's id.
            var row = site.Query<ServiceDelivery_Incidents>("SELECT * FROM ServiceDelivery_Incidents WHERE Id = ?", report.IncidentId.ToByteArray()).Single();
            Assert.Equal(("Alarm at the gate", tour, SideGate), (row.Title, row.TourId, row.LocationId));
            // As the tour page does (TourPageViewModel's incidents button).
            Run(async () => await _host.App.Container.Resolve<INavigationService>().NavigateAsync("IncidentsListPage",
                new NavigationParameters { { "NavigateFromTour", true }, { "TourId", tour } }));
            var list = ViewModel<IncidentsListPageViewModel>();
            // Opened from the tour, the list takes its title from the tour, hides creating a new
            // incident, and shows only this tour's incident.
            Assert.Equal(("Night patrol incidents", false, "Alarm at the gate"), (list.Title, list.CreateNewIncidentVisibility, list.Incidents.Single().Title));
        }

        [Fact]
        public void Photos_are_taken_and_deleted_and_a_drawing_undone_redone_cleared_and_saved_changes_the_picture()
        {
            Duty();
            // Two photos are taken from the same source image.
            Do("tap MoreTapped", "tap IncidentTypes 3", "tap NavigateToPhotosCollection", $"photo {Phone.Photo}", "tap TakePhoto", $"photo {Phone.Photo}", "tap TakePhoto");
            var photos = ViewModel<PhotosCollectionPageViewModel>().Photos;
            // The first entry has an empty path (see the next check), so the taken photos sit at 1
            // and 2.
            string deleted = photos[1].PhotoPath, kept = photos[2].PhotoPath;
            Do($"tap DeletePhoto {deleted}");
            Assert.Equal(new[] { string.Empty, kept }, photos.Select(p => p.PhotoPath));
            // Deleting a photo also removes its file from the device.
            Assert.False(File.Exists(deleted));

            Do("tap Photos 2");
            var editor = ViewModel<EditPhotoPageViewModel>();
            Do("draw 5 10 60 30");
            // After one stroke, undo and save show and redo is hidden.
            Assert.True(editor.UndoVisibility && editor.SaveVisibility && !editor.RedoVisibility);
            Do("tap Undo");
            Assert.True(editor.RedoVisibility && !editor.UndoVisibility);
            // The Yes confirms the clear, after which nothing is left to undo, redo or save.
            Do("tap Redo", "tap ClearAnswer", "answer Yes");
            Assert.False(editor.UndoVisibility || editor.RedoVisibility || editor.SaveVisibility);
            // The OK answers the alert that follows the save.
            Do("draw 5 30 60 50", "tap Save", "answer OK");

            Assert.Equal("PhotosCollectionPage", Page);
            using var saved = SKBitmap.Decode(kept);
            // The canvas as the host's screen (360 x 640) lays it out above the hidden buttons.
            Assert.Equal((360, 634), (saved.Width, saved.Height));
            // The saved file no longer matches the source image, so the drawing was written over
            // the kept photo.
            Assert.NotEqual(File.ReadAllBytes(Phone.Photo), File.ReadAllBytes(kept));
        }

        [Fact]
        public void A_report_is_not_saved_without_a_title_or_a_status()
        {
            Duty();
            // A title of spaces counts as missing.
            Do("tap MoreTapped", "tap IncidentTypes 3", "set SubjectLine  ");
            Assert.Contains(Text("TitleIsMissing"), Do("tap SubmitButtonTapped", "wait 1"));
            // Clearing the selected status triggers the second refusal.
            Do("set SubjectLine Smoke", "set SelectedItem null");
            Assert.Contains(Text("StatusIsMissing"), Do("tap SubmitButtonTapped", "wait 1"));

            Do("answer OK");
            // Both refusals leave the report new and unsaved, and nothing reaches the database.
            Assert.Equal(Guid.Empty, ViewModel<IncidentReportPageViewModel>().IncidentId);
            using var site = DeviceSite();
            Assert.Equal(0, site.ExecuteScalar<int>("SELECT COUNT(*) FROM ServiceDelivery_Incidents WHERE EmployeeId = 1001 AND Title = 'Smoke'"));
        }

        [Fact]
        public void A_new_report_whose_location_fix_fails_stays_open_and_is_saved_as_new_on_the_next_try()
        {
            Duty();
            Do("tap MoreTapped", "tap IncidentTypes 3", "set SubjectLine Smoke");
            // With geolocation off the save fails; its alert is answered and the report stays
            // open.
            _host.Geolocator.IsGeolocationEnabled = false;
            Do("tap SubmitButtonTapped", "wait 1", "answer OK");
            Assert.Equal("IncidentReportPage", Page);

            _host.Geolocator.IsGeolocationEnabled = true;
            // A save within five seconds of the last one is refused as a double tap.
            Assert.Contains(Text("Saved"), Do("wait 5", "tap SubmitButtonTapped", "wait 1"));
            using var site = DeviceSite();
            // Exactly one row: the failed try wrote nothing, and the retry saved the report once,
            // as new.
            Assert.Equal(1, site.ExecuteScalar<int>("SELECT COUNT(*) FROM ServiceDelivery_Incidents WHERE EmployeeId = 1001 AND Title = 'Smoke'"));
        }

        [Fact]
        public void A_tile_starts_a_report_with_no_open_incident_opens_the_one_open_and_lists_more()
        {
            // Builds tiles without the host, to check only the navigation each open-incident count
            // chooses.
            DutyPageGridItem Tile(int open) => new DutyPageGridItem { Id = 7, Type = ServiceType.Incident, ExistingIncidentsCount = open };

            // No open incident: a new report.
            Assert.Equal(("IncidentReportPage", IncidentCondition.New), (Tile(0).NavigationInfo.PageName, (IncidentCondition)Tile(0).NavigationInfo.Parameters["incidentCondition"]));
            // One open incident: the report opens on it and asks for the share alert.
            Assert.Equal(("IncidentReportPage", IncidentCondition.ExistingOne, true), (Tile(1).NavigationInfo.PageName,
                (IncidentCondition)Tile(1).NavigationInfo.Parameters["incidentCondition"], (bool)Tile(1).NavigationInfo.Parameters["ToShowIncidentAlert"]));
            // Two or more: the list of incidents, filtered by the tile's type id, 7 here.
            Assert.Equal(("IncidentsListPage", 7), (Tile(2).NavigationInfo.PageName, (int)Tile(2).NavigationInfo.Parameters["IncidentTypesId"]));
        }
    }
}
