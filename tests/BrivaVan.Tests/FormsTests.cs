/*
 * Drives the app on a DeviceHost through typed commands against a running back end, then reads
 * what the back end received or stored to check the forms flows. The LoggedInDevice fixture starts
 * the app once on a temporary folder, logs in and waits for the first sync. Every test then calls
 * Start again on that same folder, so the login and synced data carry over while each test gets a
 * new host and CommandRunner. Do sends the commands, Row finds list positions for taps, and
 * Submitted and ServerSubmission read the back end's received.json and site database. The last
 * tests call DataService and the validators directly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using BrivaVan.Data;
using BrivaVan.Features.Form.Answer;
using BrivaVan.Host;
using BrivaVan.Interfaces;
using BrivaVan.Models.Forms.UI;
using BrivaVan.Services;
using BrivaVan.Settings;
using BrivaVan.ViewModels;
using BrivaVan.Wrapper;
using Prism.Ioc;
using SQLite;
using Xamarin.Forms;
using Xunit;

namespace BrivaVan.Tests
{
    /// <summary>
    /// Jobs 18 and 19 as the user does them on the host: the forms list, filling in and submitting
    /// a form (ad hoc, at a checkpoint, for an incident), then the rules they rest on. Alex (PIN
    /// 1234, duty 9001 at site 501) logs in once on one device; each test starts the app again on
    /// it and finishes, or puts back, the work it starts, so the site's back end keeps no
    /// unfinished forms or tours of it.
    /// </summary>
    public class FormsTests : IClassFixture<FormsTests.LoggedInDevice>
    {
        /// <summary>
        /// The published id of the Site inspection form. The back end files an upload under this id
        /// plus the submission id, and that is how Submitted finds it.
        /// </summary>
        private const string SiteInspection = "7e2a0b63-9d4c-4a8f-b0e3-4c6d8f0a2b35";
        private readonly string _folder;
        /// <summary>
        /// Replaced by each Start, so the helpers always act on the latest host and runner.
        /// </summary>
        private DeviceHost _host;
        private CommandRunner _runner;

        public FormsTests(LoggedInDevice device) => _folder = device.Folder;

        /// <summary>
        /// xUnit creates this once, before the first test of the class, and hands it to every
        /// instance, so the login happens once per run of the class.
        /// </summary>
        public class LoggedInDevice
        {
            public string Folder { get; } = Path.Combine(Path.GetTempPath(), "brivavan-forms-" + Guid.NewGuid().ToString("N"));

            public LoggedInDevice()
            {
                // The value is discarded; reading it only makes sure BackEndServer has done its
                // first-use work before the app starts.
                _ = BackEndServer.Url;
                // A throwaway FormsTests on this fixture's folder, made only to use its Start, Do
                // and Page helpers.
                var tests = new FormsTests(this);
                tests.Start();
                Phone.LogInAlex(tests._host, tests._runner);
                var properties = tests._host.App.Container.Resolve<IApplicationProperties>();
                // Waits up to 30 times, one second each, for the home page and a true
                // PrimarySyncCompleted flag. ContainsKey is checked first so the flag is not read
                // before it is saved. The loop gives up quietly after 30 tries.
                for (int second = 0; second < 30 && !(tests.Page == "HomePage" && properties.ContainsKey("PrimarySyncCompleted") && (bool)properties.GetValueForKey("PrimarySyncCompleted")); second++)
                {
                    tests.Do("wait 1");
                }
            }
        }

        private void Start()
        {
            // Starting on the shared folder keeps the databases that earlier starts left behind,
            // so a form paused in one start is found paused in the next.
            _host = DeviceHost.Start("App", _folder);
            _runner = new CommandRunner(_host);
        }

        /// <summary>Runs the commands as typed, each to its end, and returns what the device printed.</summary>
        private string Do(params string[] commands) => Phone.Do(_host, _runner, commands);

        private string Page => _host.TopPage()?.GetType().Name;

        /// <summary>
        /// Throws InvalidCastException if the top page is bound to another type, which fails the
        /// test at the point where the page is wrong.
        /// </summary>
        private T ViewModel<T>() => (T)_host.TopPage().BindingContext;

        /// <summary>The row (1 is the first) of the page's list whose text is given, its groups' rows in turn as the host counts them.</summary>
        private int Row(string text)
        {
            // Only the first ListView on the top page is searched.
            var list = _host.TopPage().Descendants().OfType<ListView>().First();
            // With grouping on, the groups' cells are joined in group order, so row numbers run on
            // across groups. For example, two rows in the first group make the first row of the
            // second group number 3.
            var cells = !list.IsGroupingEnabled ? list.TemplatedItems.Cast<Cell>().ToList()
                : Enumerable.Range(0, list.TemplatedItems.Count).SelectMany(g => ((ITemplatedItemsList<Cell>)list.TemplatedItems).GetGroup(g)).ToList();
            // FindIndex gives -1 when no TextCell has the text, so a missing row comes back as 0.
            return cells.FindIndex(c => (c as TextCell)?.Text == text) + 1;
        }

        /// <summary>The app started again, its duty page open with a location fix, then the tile.</summary>
        private void Tile(string title)
        {
            Start();
            // The location fix is set before the duty page opens. The tiles are the rows of the
            // IncidentTypes list, so a tile is tapped by its row.
            Do("gps 51.5055 -0.0235", "tap ServiceTapped");
            Do($"tap IncidentTypes {Row(title)}");
        }

        /// <summary>The Site inspection form of the forms list, open on its page.</summary>
        private FormPageViewModel SiteInspectionForm()
        {
            Tile("Forms");
            Do($"tap Forms {Row("Site inspection")}");
            Assert.Equal("FormPage", Page);
            return ViewModel<FormPageViewModel>();
        }

        /// <summary>The question at the position, as a swipe brings it.</summary>
        private QuestionAnswerPageViewModel Question(int position)
        {
            // Setting Position changes the shown question as a swipe would; the view model read
            // afterwards is the page's, now on that question.
            Do($"set Position {position}");
            return ViewModel<QuestionAnswerPageViewModel>();
        }

        /// <summary>The two mandatory questions of Site inspection answered, from its first question.</summary>
        private void AnswerMandatory() => Do("set Position 0", "tap BoolAnswerTapped true", "set Position 5", "set IntValue 4");

        /// <summary>What the back end recorded of the submission's upload: its JSON and the photos beside it, or null.</summary>
        private static JsonNode Submitted(Guid submissionId) =>
            JsonNode.Parse(File.ReadAllText(Path.Combine(BackEndServer.DataFolder, "received.json"))).AsArray()
                .LastOrDefault(r => (string)r["Kind"] == "formsubmission" && (string)r["Key"] == $"{SiteInspection}/{submissionId}")?["Data"];

        /// <summary>
        /// Opens the back end's own database for site 501 fresh on each call; callers dispose it.
        /// </summary>
        private static SQLiteConnection ServerSite() => new SQLiteConnection(Path.Combine(BackEndServer.DataFolder, "sites", "site501.db3"));

        /// <summary>The back end's record of a submission: its incident, tour and checkpoint, and whether it has ended.</summary>
        private static (Guid? Incident, Guid? Tour, Guid? Checkpoint, bool Ended) ServerSubmission(Guid submissionId)
        {
            using var site = ServerSite();
            // Ids are stored as 16-byte blobs from Guid.ToByteArray, so the query passes bytes and
            // Id turns them back into Guids, with a null column staying null. Single fails the
            // test unless exactly one row matches.
            var row = site.Query<SubmissionRow>("SELECT IncidentId, TourId, TourDefinitionLocationId, EndDate FROM ServiceDelivery_FormSubmissions WHERE SubmissionId = ?",
                submissionId.ToByteArray()).Single();
            Guid? Id(byte[] bytes) => bytes == null ? (Guid?)null : new Guid(bytes);
            return (Id(row.IncidentId), Id(row.TourId), Id(row.TourDefinitionLocationId), row.EndDate != null);
        }

        /// <summary>
        /// The property names match the selected columns so SQLite-net fills them by name; EndDate
        /// is only tested for null.
        /// </summary>
        private class SubmissionRow
        {
            public byte[] IncidentId { get; set; }
            public byte[] TourId { get; set; }
            public byte[] TourDefinitionLocationId { get; set; }
            public string EndDate { get; set; }
        }

        [Fact]
        public void The_forms_tile_lists_the_published_forms_downloading_their_schemas_and_a_picked_form_opens()
        {
            using (var cache = new SQLiteConnection(Path.Combine(_folder, "cache.db3")))
            {
                // Emptying the cached schemas first makes the forms list download them, and the
                // count of 2 afterwards shows both were fetched.
                cache.Execute("DELETE FROM CachedFormSchema");
            }

            Tile("Forms");

            Assert.Equal("FormListPage", Page);
            // The list is grouped, so the groups are flattened before the titles are compared.
            var forms = ViewModel<FormListPageViewModel>().Forms.SelectMany(group => group).ToList();
            Assert.Equal(new[] { "Vehicle check", "Site inspection" }, forms.Select(f => f.Title));
            using (var cache = new SQLiteConnection(Path.Combine(_folder, "cache.db3")))
            {
                Assert.Equal(2, cache.ExecuteScalar<int>("SELECT COUNT(*) FROM CachedFormSchema"));
            }
            Do($"tap Forms {Row("Site inspection")}");
            var form = ViewModel<FormPageViewModel>();
            Assert.Equal(("FormPage", "Site inspection", 15), (Page, form.Form.Title, form.QuestionItems.Count));
            Assert.Equal(FormState.NotStarted, form.Form.Status);
        }

        [Fact]
        public void A_form_filled_with_every_field_type_is_paused_resumed_completed_and_pushed_with_its_photo()
        {
            FormPageViewModel form = SiteInspectionForm();
            Guid submissionId = form.Form.SubmissionId;
            // Starting the form opens the first question. From there each answer is set after
            // moving to its position, and in the checks below the field id is the position plus
            // one.
            Do("tap StartOrPauseForm");
            Assert.Equal("QuestionAnswerPage", Page);

            Do("tap BoolAnswerTapped true");
            Question(1);
            Do("set DateTimeValue 2026-11-02");
            Question(2);
            Do("set DateTimeValue 2026-11-03", "set TimeValue 21:30");
            Question(3);
            // A decimal of 45 is entered first to check the colour shown for a value the form
            // rejects, and then 21.5 is kept.
            Do("set DecimalValue 45");
            Assert.Equal("#F51111", ViewModel<QuestionAnswerPageViewModel>().IsDecValidTextColor);
            Do("set DecimalValue 21.5");
            Do("set Position 4", "set EmailAddressValue alex@");
            // The colour and glyph for a rejected email are the same pair checked below for a
            // rejected integer.
            Assert.Equal(("#F51111", "\uE36B"), (ViewModel<QuestionAnswerPageViewModel>().IsEmailAddressValidColor, ViewModel<QuestionAnswerPageViewModel>().IsEmailAddressValidText));
            Do("set EmailAddressValue alex@example.com");
            Do("set Position 5", "set IntValue 99");
            Assert.Equal(("#F51111", "\uE36B"), (ViewModel<QuestionAnswerPageViewModel>().IsIntValidTextColor, ViewModel<QuestionAnswerPageViewModel>().IsIntValidText));
            Do("set IntValue 7", "set Position 6", "set SelectedPickList Wet", "set Position 7", "set PostcodeValue E14-5AB");
            // A postcode with a dash is not a valid answer, so the spaced form is entered next.
            Assert.False(ViewModel<QuestionAnswerPageViewModel>().SelectedQuestion.AnswerIsValid);
            // Ticking rows 1 and 3 of the selection gives Reception and Roof. The draw commands
            // fill positions 10 and 12, which the value checks below leave out.
            Do("set PostcodeValue E14 5AB", "set Position 8", "tap RatingTapped 4", "set Position 9", "tap ListItems 1", "tap ListItems 3", "set Position 10", "draw 10 10 200 120");
            Do("set Position 11", "set TelephoneValue 02070000001", "set Position 12", "draw 10 10 200 120");
            Do("set Position 13", "set TextValue All clear", "set Position 14", $"photo {Phone.Photo}", "tap TakePhoto");
            Do("set Position 0", "back");

            Assert.Equal("FormPage", Page);
            Assert.All(form.QuestionItems, q => Assert.Equal(QuestionStatus.Answered, q.QuestionStatus));
            // From the form page, StartOrPauseForm now pauses the form and closes it to the duty
            // page; opening it again finds the same submission paused.
            Do("tap StartOrPauseForm");
            Assert.Equal("DutyPage", Page);
            form = SiteInspectionForm();
            Assert.Equal((FormState.Paused, submissionId), (form.Form.Status, form.Form.SubmissionId));
            // Resuming and stopping here, after the earlier start and pause, makes the four status
            // log entries 1 to 4 checked at the end.
            Do("tap StartOrPauseForm", "tap StopForm");

            Assert.Equal("DutyPage", Page);
            JsonNode submitted = Submitted(submissionId);
            // The upload's Submission is JSON text inside the record, so it is parsed a second
            // time.
            JsonArray values = JsonNode.Parse((string)submitted["Submission"])["sections"][0]["fieldvalues"].AsArray();
            Assert.Equal(Enumerable.Range(1, 15), values.Select(v => (int)v["fieldid"]).OrderBy(id => id));
            string Value(int id) => values.Single(v => (int)v["fieldid"] == id)["value"].ToJsonString();
            // Values keep their JSON types: the bool and the rating are bare, the selection is an
            // array and the rest are strings. The photo is stored by its file name.
            Assert.Equal(new[] { "true", "\"2026-11-02\"", "\"21.5\"", "\"alex@example.com\"", "\"7\"", "\"Wet\"", "\"E14 5AB\"", "4", "[\"Reception\",\"Roof\"]", "\"02070000001\"", "\"All clear\"", "\"1-15.jpg\"" },
                new[] { 1, 2, 4, 5, 6, 7, 8, 9, 10, 12, 14, 15 }.Select(Value));
            // Only the start of the date-time is compared, so whatever follows the seconds does
            // not matter.
            Assert.StartsWith("\"2026-11-03T21:30:00", Value(3));
            Assert.Equal(new[] { "1-15.jpg" }, submitted["Photos"].AsArray().Select(p => (string)p));
            Assert.True(ServerSubmission(submissionId).Ended);
            using var site = ServerSite();
            // There is one log row per step, in time order: start, pause, resume, complete.
            Assert.Equal(new[] { 1, 2, 3, 4 }, site.QueryScalars<int>("SELECT StatusId FROM ServiceDelivery_FormSubmissionsLog WHERE SubmissionId = ? ORDER BY LogDateTime", submissionId.ToByteArray()));
        }

        [Fact]
        public void Stopping_with_a_mandatory_question_unanswered_opens_the_mandatory_questions_with_the_apps_message()
        {
            FormPageViewModel form = SiteInspectionForm();
            Do("tap StartOrPauseForm", "tap BoolAnswerTapped true", "back");

            // Do returns what the device printed, and that output carries the app's message.
            string shown = Do("tap StopForm");

            Assert.Contains("Please answer all mandatory questions.", shown);
            var questions = ViewModel<QuestionAnswerPageViewModel>();
            Assert.Equal(("QuestionAnswerPage", FormState.Started), (Page, form.Form.Status));
            // Both mandatory questions are listed, including the bool that was already answered,
            // so position 1 in this list is People on site.
            Assert.Equal(new[] { "All doors locked?", "People on site" }, questions.QuestionItems.Select(q => q.QuestionText));
            // The message is left open: the next stop still runs to its end before its command does.
            Do("set Position 1", "set IntValue 4", "back", "tap StopForm");
            Assert.Equal((FormState.Completed, "DutyPage"), (form.Form.Status, Page));
        }

        [Fact]
        public void A_form_completed_offline_is_pushed_on_the_next_start()
        {
            FormPageViewModel form = SiteInspectionForm();
            Guid submissionId = form.Form.SubmissionId;
            // The form is started and stopped while offline, so it completes on the device and
            // nothing reaches the back end until the app starts again.
            Do("offline", "tap StartOrPauseForm");
            AnswerMandatory();
            Do("back", "tap StopForm");

            Assert.Equal((FormState.Completed, "DutyPage"), (form.Form.Status, Page));
            Assert.Null(Submitted(submissionId));
            // A new start, now online, pushes the completed submission without any further
            // command.
            Start();
            Assert.NotNull(Submitted(submissionId));
        }

        [Fact]
        public void The_form_of_a_checkpoint_is_saved_linked_to_its_tour_and_checkpoint()
        {
            Tile("Tours");
            Do($"tap ToursGrouped {Row("Car park check")}", "tap StartOrPauseTour");
            Do($"tap TourLocations {Row("Side gate B")}", "tap NavigateToForm");
            var form = ViewModel<FormPageViewModel>();
            // The tour id is read before the try block so the finally block can remove the tour
            // even when a check fails.
            Guid tourId = form.Form.TourId.Value;
            try
            {
                Assert.Equal("Vehicle check", form.Form.Title);
                Do("tap StartOrPauseForm", "set TextValue AB12CDE", "set Position 1", "tap BoolAnswerTapped true", "back", "tap StopForm");

                Assert.Equal(("TourLocationPage", FormState.Completed), (Page, form.Form.Status));
                // A checkpoint form records the tour and the checkpoint's location id, but no
                // incident.
                Assert.Equal(((Guid?)null, (Guid?)tourId, (Guid?)Guid.Parse("c3000000-0000-4000-8000-000000000005")),
                    ServerSubmission(form.Form.SubmissionId) is var s ? (s.Incident, s.Tour, s.Checkpoint) : default);
            }
            finally
            {
                using var site = ServerSite();
                // The tour log rows are deleted before the tour row they belong to.
                site.Execute("DELETE FROM ServiceDelivery_TourLog WHERE TourId = ?", tourId.ToByteArray());
                site.Execute("DELETE FROM ServiceDelivery_Tour WHERE Id = ?", tourId.ToByteArray());
            }
        }

        [Fact]
        public void The_form_of_an_incident_is_saved_linked_to_the_incident()
        {
            Start();
            Do("gps 51.5055 -0.0235", "tap ServiceTapped", "tap MoreTapped");
            // The incident is reported and submitted first, and after a two-second wait its form
            // is opened from the incident page.
            Do($"tap IncidentTypes {Row("Fire alarm")}", "set Comment Alarm sounding in the east wing", "tap SubmitButtonTapped", "wait 2", "tap NavigateToForm");
            var form = ViewModel<FormPageViewModel>();
            Guid incidentId = form.Form.IncidentId.Value;
            try
            {
                Do("tap StartOrPauseForm");
                AnswerMandatory();
                Do("back", "tap StopForm");

                Assert.Equal(("IncidentReportPage", FormState.Completed), (Page, form.Form.Status));
                Assert.Equal(incidentId, ViewModel<IncidentReportPageViewModel>().IncidentId);
                // An incident form records the incident and no tour.
                Assert.Equal(((Guid?)incidentId, (Guid?)null), ServerSubmission(form.Form.SubmissionId) is var s ? (s.Incident, s.Tour) : default);
            }
            finally
            {
                using var site = ServerSite();
                // The incident logs are deleted before the incident itself.
                site.Execute("DELETE FROM ServiceDelivery_IncidentLogs WHERE IncidentId = ?", incidentId.ToByteArray());
                site.Execute("DELETE FROM ServiceDelivery_Incidents WHERE Id = ?", incidentId.ToByteArray());
            }
        }

        [Fact]
        public void A_selection_list_takes_no_more_ticks_than_its_maximum_and_a_tick_taken_off_frees_one()
        {
            SiteInspectionForm();
            // Three ticks are made, but only two are kept: the third tick is refused.
            Do("tap StartOrPauseForm", "set Position 9", "tap ListItems 1", "tap ListItems 2", "tap ListItems 3");

            var questions = ViewModel<QuestionAnswerPageViewModel>();
            Assert.Equal(new[] { "Reception", "Car park" }, questions.ListItems.Where(i => i.IsSelected).Select(i => i.Name));
            // Unticking Reception frees a place and ticking Roof takes it, so the answer holds Car
            // park and Roof.
            Do("tap ListItems 1", "tap ListItems 3");
            Assert.Equal(new[] { "Car park", "Roof" }, (string[])questions.SelectedQuestion.TempAnswer);
            AnswerMandatory();
            Do("back", "tap StopForm");
        }

        [Fact]
        public void A_forms_duration_counts_its_running_minutes_and_not_its_pauses()
        {
            // A copy of the device's site database in a folder of its own, so the rows inserted
            // here touch neither the device's data nor the back end's.
            string folder = Path.Combine(Path.GetTempPath(), "brivavan-duration-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            File.Copy(Path.Combine(_folder, "site501.db3"), Path.Combine(folder, "site501.db3"));
            // The fake answers only the two members named in it; any other call throws
            // NotSupportedException and fails the test. The flag passed to GetCurrentAppPath picks
            // the cache database when true.
            var config = SyncTests.Fake<IConfigurationManager>.Of((name, args) => name switch
            {
                "get_ZumeroUsername" => "site501",
                "GetCurrentAppPath" => Path.Combine(folder, (bool)args[0] ? "cache.db3" : "site501.db3"),
                _ => throw new NotSupportedException(name)
            });
            var data = new DataService(config, new AutoMapperWrapper(new LoggingService(), config));
            Guid submissionId = Guid.NewGuid();
            using var site = new SQLiteConnection(Path.Combine(folder, "site501.db3"));
            site.Execute("INSERT INTO ServiceDelivery_FormSubmissions (SubmissionId, PublishedId, DutyId, EmployeeId, StartDate) VALUES (?, ?, 1, 1001, '2026-11-03 10:00:00.000')",
                submissionId.ToByteArray(), Guid.Parse(SiteInspection).ToByteArray());
            // Status rows: start at 10:00, pause at 10:10, resume at 10:30, complete at 10:35.
            foreach (var (state, time) in new[] { (1, "10:00"), (2, "10:10"), (3, "10:30"), (4, "10:35") })
            {
                site.Execute("INSERT INTO ServiceDelivery_FormSubmissionsLog (Id, SubmissionId, StatusId, LogDateTime) VALUES (?, ?, ?, ?)",
                    Guid.NewGuid().ToByteArray(), submissionId.ToByteArray(), state, $"2026-11-03 {time}:00.000");
            }

            // Running time is 10:00 to 10:10 plus 10:30 to 10:35, so 10 + 5 = 15 minutes, and the
            // 20-minute pause is left out.
            Assert.True(data.UpdateFormDuration(submissionId));

            Assert.Equal(15, site.ExecuteScalar<int>("SELECT Duration FROM ServiceDelivery_FormSubmissions WHERE SubmissionId = ?", submissionId.ToByteArray()));
        }

        [Theory]
        [InlineData("02070000001", true)]
        [InlineData("+44 20 7000", false)]
        [InlineData("", false)]
        public void A_telephone_answer_is_digits_only(string answer, bool valid)
        {
            // Only digits pass: a plus sign with spaces fails, and so does an empty answer.
            // IsDirty with no earlier value gives the same result for these inputs.
            Assert.Equal(valid, new TelephoneValidator().IsValid(null, answer, null));
            Assert.Equal(valid, new TelephoneValidator().IsDirty(null, answer));
        }

        [Fact]
        public void A_rating_lies_within_its_range_and_a_maximum_of_0_bounds_nothing()
        {
            var rating = new RatingValidator();
            Assert.True(rating.IsValid(null, 5, new RatingConfig { MinRating = 1, MaxRating = 5 }));
            Assert.False(rating.IsValid(null, 6, new RatingConfig { MinRating = 1, MaxRating = 5 }));
            Assert.False(rating.IsValid(null, 0, new RatingConfig { MinRating = 1, MaxRating = 5 }));
            // A MaxRating of 0 sets no upper limit, so 9 passes with only the minimum of 1
            // applied, while 0 fails that minimum.
            Assert.True(rating.IsValid(null, 9, new RatingConfig { MinRating = 1, MaxRating = 0 }));
            // The same rating before and after does not count as a change.
            Assert.False(rating.IsDirty(4, 4));
        }

        [Fact]
        public void A_time_lies_strictly_between_its_limits_and_changes_only_with_its_time_of_day()
        {
            var time = new TimeValidator();
            var config = new DateConfig { MinDate = new DateTime(2026, 11, 3, 8, 0, 0), MaxDate = new DateTime(2026, 11, 3, 18, 0, 0), AllowTimeEntry = true };
            Assert.True(time.IsValid(null, new DateTime(2026, 11, 3, 12, 0, 0), config));
            // Both limits are excluded: 18:00 and 8:00 on the day fail, while noon passes.
            Assert.False(time.IsValid(null, new DateTime(2026, 11, 3, 18, 0, 0), config));
            Assert.False(time.IsValid(null, new DateTime(2026, 11, 3, 8, 0, 0), config));
            // A DateConfig with nothing set accepts any time.
            Assert.True(time.IsValid(null, new DateTime(2030, 1, 1, 3, 0, 0), new DateConfig()));
            // IsDirty compares only the time of day: the same noon a day later is no change, but
            // five minutes later is.
            Assert.False(time.IsDirty(new DateTime(2026, 11, 3, 12, 0, 0), new DateTime(2026, 11, 4, 12, 0, 0)));
            Assert.True(time.IsDirty(new DateTime(2026, 11, 3, 12, 0, 0), new DateTime(2026, 11, 3, 12, 5, 0)));
        }
    }
}
