/*
 * Drives one app, shared by every test of the class, through the home page's employee-portal jobs:
 * searching for and requesting work, the portal and voicemail buttons, and the checks on the
 * stored portal credentials and config. The fixture registers and logs in once. Each test first
 * calls Home, which clears leftover OK dialogs, backs out to the home page and sets or removes the
 * time the credentials were last checked, so the tests need no fixed order. Back-end effects are
 * read from received.json and requests.log in the back end's data folder; device effects are read
 * from what Do returns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using BrivaVan.Host;
using BrivaVan.Interfaces;
using BrivaVan.Models.SearchForWork;
using BrivaVan.ViewModels;
using Newtonsoft.Json.Linq;
using Prism.Ioc;
using Xunit;

namespace BrivaVan.Tests
{
    /// <summary>
    /// Jobs 21 to 25 from the home page, as the user does them on the host, then the rules they
    /// rest on. One device is registered to BRIVA01 and Alex (PIN 1234, portal alex.morgan) logs in
    /// once (booking on, with the selfie his site asks for); each test goes back to its home page. Only these tests search for or request work on
    /// the shared back end; the request is for shift 70001.
    /// </summary>
    public class EmployeePortalTests : IClassFixture<EmployeePortalTests.LoggedInDevice>
    {
        private readonly DeviceHost _host;
        private readonly CommandRunner _runner;

        /// <summary>
        /// Takes the fixture's single host and runner; no test starts an app of its own.
        /// </summary>
        public EmployeePortalTests(LoggedInDevice device) => (_host, _runner) = (device.Host, device.Runner);

        /// <summary>
        /// One app for the class, as on a phone: a second app in the process would still answer the
        /// first one's messages and timers.
        /// </summary>
        public class LoggedInDevice
        {
            public DeviceHost Host { get; }

            public CommandRunner Runner { get; }

            public LoggedInDevice()
            {
                // The value is discarded; only the read matters, and it happens before the device
                // starts.
                _ = BackEndServer.Url;
                // A new, unique data folder, so the registration starts empty.
                Host = DeviceHost.Start("App", Path.Combine(Path.GetTempPath(), "brivavan-portal-" + Guid.NewGuid().ToString("N")));
                Runner = new CommandRunner(Host);
                var tests = new EmployeePortalTests(this);
                // "answer Yes" answers the dialog after login; the selfie is then taken and
                // submitted.
                tests.Do("set ObnedorCode BRIVA01", "tap Authenticate", "set Pin 1234", "tap Login", "answer Yes",
                    $"photo {Path.Combine(AppContext.BaseDirectory, "backend", "seed", "logo.png")}", "tap TakeSelfie", "tap Submit");
                // Closes each dialog that offers "tap" until none is left, however many the login
                // brings up.
                while (Host.Dialogs.Showing().Any(d => d.Answers.Contains("tap")))
                {
                    tests.Do("answer tap");
                }
            }
        }

        /// <summary>Back on the home page, the portal credentials last checked then (never: null).</summary>
        private void Home(DateTime? portalCheckedAt)
        {
            // Clears alerts left open by an earlier test.
            while (_host.Dialogs.Showing().Any(d => d.Answers.Contains("OK")))
            {
                Do("answer OK");
            }
            // At most five backs; the assertion below fails if the home page is still not on top.
            for (int i = 0; i < 5 && Page != "HomePage"; i++)
            {
                Do("back");
            }
            if (portalCheckedAt == null)
            {
                // With no stored time, the credentials count as never checked.
                Properties.Delete("PortalCredentialsExpireDt");
            }
            else
            {
                Properties.SaveProperty("PortalCredentialsExpireDt", portalCheckedAt.Value);
            }
            Assert.Equal("HomePage", Page);
        }

        /// <summary>Runs the commands as typed, each to its end, and returns what the device printed.</summary>
        private string Do(params string[] commands) => Phone.Do(_host, _runner, commands);

        private string Page => _host.TopPage()?.GetType().Name;

        /// <summary>
        /// The text of the newest alert showing, or null if there is none.
        /// </summary>
        private string Alert => _host.Dialogs.Showing().LastOrDefault(d => d.Kind == "alert")?.Text;

        private IApplicationProperties Properties => _host.App.Container.Resolve<IApplicationProperties>();

        private string Text(string key) => _host.App.Container.Resolve<ITranslator>().GetValue(key);

        /// <summary>
        /// Keeps only roster shifts and events, then their descriptions.
        /// </summary>
        private IEnumerable<string> Work() => ((SearchForWorkResultsPageViewModel)_host.TopPage().BindingContext).WorkSummaries
            .Where(w => w.Type == SummaryType.RosterShift || w.Type == SummaryType.Event).Select(w => w.Description);

        /// <summary>
        /// Read in full; tests compare counts taken before and after to isolate their own requests.
        /// </summary>
        private static List<string> Requests() => File.ReadLines(Path.Combine(BackEndServer.DataFolder, "requests.log")).ToList();

        /// <summary>
        /// Any distance, with the finish date the given number of UTC days ahead in yyyy-MM-dd.
        /// </summary>
        private void SearchUpTo(int days) =>
            Do("tap SearchForWorkTapped", "set SelectedDistance Any", $"set FinishDateTimeValue {DateTime.UtcNow.AddDays(days):yyyy-MM-dd}", "tap SubmitSearch");

        [Fact]
        public void Search_for_work_first_asks_for_the_portal_credentials_and_keeps_a_right_pair()
        {
            Home(null);
            Do("tap SearchForWorkTapped");
            // With no check time stored, the credentials popup comes before the search page.
            Assert.Equal("PortalCredentialsPopup", Page);

            Do("set Username alex.morgan", "set Password Portal#1001", "tap OnOkButtonTapped");

            Assert.Equal("SearchForWorkPage", Page);
            // The stored time is the moment of the check.
            Assert.InRange((DateTime)Properties.GetValueForKey("PortalCredentialsExpireDt"), DateTime.UtcNow.AddMinutes(-1), DateTime.UtcNow);
            // A second visit goes straight to the search page.
            Do("back", "tap SearchForWorkTapped");
            Assert.Equal("SearchForWorkPage", Page);
        }

        [Fact]
        public void Search_for_work_lists_the_back_ends_work_and_more_on_scrolling()
        {
            // Credentials checked a day ago still count, so no popup is shown.
            Home(DateTime.UtcNow.AddDays(-1));
            SearchUpTo(6);

            Assert.Equal("SearchForWorkResultsPage", Page);
            Assert.Equal(new[] { "Static guard, day shift" }, Work());
            // The first page holds one shift; scrolling loads the second.
            Do("scroll WorkSummaries");
            Assert.Equal(new[] { "Static guard, day shift", "Mobile patrol, night shift" }, Work());
        }

        [Fact]
        public void Request_work_sends_the_comment_the_back_end_records_it_and_the_app_shows_the_result()
        {
            Home(DateTime.UtcNow.AddDays(-1));
            SearchUpTo(1);
            // Opens the second summary and types the comment.
            Do("tap WorkSummaries 2", "set Comments Can start at 07:30");

            Do("tap RequestWork");

            Assert.Equal($"{Text("Info")} | {Text("SuccessfullySubmitted")}", Alert);
            var received = JsonNode.Parse(File.ReadAllText(Path.Combine(BackEndServer.DataFolder, "received.json"))).AsArray();
            // The back end has recorded a work request from employee 1001 for shift 70001 with
            // exactly this comment.
            Assert.Contains(received, r => (string)r["Kind"] == "workrequest" && (int)r["EmployeeId"] == 1001 && (string)r["Key"] == "70001"
                && (string)r["Data"]["Comment"] == "Can start at 07:30");
            Do("answer OK");
            Assert.Equal("SearchForWorkResultsPage", Page);
            // After the request no shifts or events are left in the list.
            Assert.Empty(Work());
        }

        [Fact]
        public void The_portal_button_opens_the_configs_portal_url_for_the_pin()
        {
            Home(null);

            // Do returns the device's printout, which includes the portal URL it opened with the
            // PIN.
            Assert.Contains("[device] opens http://127.0.0.1:5080/portal/Account/Login?fromApp=App&employeePin=1234", Do("tap PortlTapped"));
        }

        [Fact]
        public void The_voicemail_button_dials_the_configs_voicemail_number()
        {
            Home(null);

            Assert.Contains("[device] opens tel:01234567899", Do("tap VoicemailTapped"));
        }

        [Fact]
        public void Portal_credentials_checked_over_a_month_ago_or_dated_ahead_are_asked_for_again()
        {
            // Two cases: checked a month and a minute ago, and dated an hour ahead.
            foreach (var checkedAt in new[] { DateTime.UtcNow.AddMonths(-1).AddMinutes(-1), DateTime.UtcNow.AddHours(1) })
            {
                Home(checkedAt);
                Do("tap SearchForWorkTapped");
                Assert.Equal("PortalCredentialsPopup", Page);
                Do("tap OnCancelButtonTapped");
            }
        }

        [Fact]
        public void A_wrong_password_and_a_login_without_portal_access_give_the_apps_messages()
        {
            Home(null);

            Do("tap SearchForWorkTapped", "set Username alex.morgan", "set Password Portal#1000", "tap OnOkButtonTapped");
            // A wrong password gives the alert for code 998; a user without portal access gets
            // NotAccessible.
            Assert.Equal($"{Text("Info")} | {Text("ErrorCode_998")} (998)", Alert);
            Do("answer OK", "tap SearchForWorkTapped", "set Username chris.doyle", "set Password Portal#1003", "tap OnOkButtonTapped");
            Assert.Equal($"{Text("Info")} | {Text("NotAccessible")}", Alert);
            Do("answer OK");

            Assert.Equal("HomePage", Page);
            // After failed checks the stored time is DateTime.MinValue, not a removed key.
            Assert.Equal(DateTime.MinValue, Properties.GetValueForKey("PortalCredentialsExpireDt"));
        }

        [Fact]
        public void A_search_ending_before_its_start_looks_one_day_from_the_start()
        {
            Home(DateTime.UtcNow.AddDays(-1));
            // Starts at midnight five days ahead, with a finish three days before that.
            var start = DateTime.UtcNow.Date.AddDays(5);
            int requests = Requests().Count;

            Do("tap SearchForWorkTapped", "set SelectedDistance Any", $"set StartDateTimeValue {start:yyyy-MM-dd}", "set StartTimeValue 00:00",
                $"set FinishDateTimeValue {start.AddDays(-3):yyyy-MM-dd}", "tap SubmitSearch");

            // The request runs from the start to one day after it; the space before the time is
            // encoded as %20.
            Assert.Contains(Requests().Skip(requests), r => r.Contains($"/searchforwork?clockinId=BRIVA01&employeeId=1001&startDate={start:yyyy-MM-dd}%2000:00:00&endDate={start.AddDays(1):yyyy-MM-dd}%2000:00:00&"));
            Assert.Equal($"{Text("Info")} | {Text("NoWorkAvailable")}", Alert);
            Do("answer OK");
        }

        [Fact]
        public void A_portal_config_a_day_old_is_fetched_again_before_a_search()
        {
            Home(DateTime.UtcNow.AddDays(-1));
            // A config dated 25 hours ago.
            Properties.SaveProperty("EmployeePortalConfigExpireDt", DateTime.UtcNow.AddHours(-25));
            int requests = Requests().Count;

            SearchUpTo(1);

            // The config is fetched for this code and PIN, and its stored date is set again to
            // now.
            Assert.Contains(Requests().Skip(requests), r => r.Contains("/employeeapp/1.0/engagement/config?clockinId=BRIVA01&employeePin=1234"));
            Assert.InRange((DateTime)Properties.GetValueForKey("EmployeePortalConfigExpireDt"), DateTime.UtcNow.AddMinutes(-1), DateTime.UtcNow);
            Assert.Equal("SearchForWorkResultsPage", Page);
        }

        [Fact]
        public void Search_for_work_shows_only_while_the_portal_config_grants_a_search_flag()
        {
            Home(DateTime.UtcNow.AddDays(-1));
            Assert.True(((HomePageViewModel)_host.TopPage().BindingContext).SearchForWorkButtonVisibility);
            // Keeps the seeded config, then saves a copy whose access flags leave out the search
            // flag, marked as refreshed.
            var seeded = (string)Properties.GetValueForKey("EmployeePortalConfig");
            var config = JObject.Parse(seeded);
            config["EmployeePortalConfig"]["Access"]["DiaryAccessFlags"] = "Component, DutyView, AvailableToWork";
            Properties.SaveProperty("EmployeePortalConfig", config.ToString());
            Properties.SaveProperty("PortalConfigRefreshed", true);

            try
            {
                // Leaving and coming back makes the home page work out the button's visibility
                // again.
                Do("tap SearchForWorkTapped", "back");
                Assert.False(((HomePageViewModel)_host.TopPage().BindingContext).SearchForWorkButtonVisibility);
            }
            finally
            {
                // Restores the seeded config because the device is shared by the other tests.
                Properties.SaveProperty("EmployeePortalConfig", seeded);
                Properties.SaveProperty("PortalConfigRefreshed", true);
            }
        }
    }
}
