/*
 * Drives the app on an in-process device host with typed commands and checks each punch by reading
 * the back end's punches.json, keeping only the records whose clock-in device id matches the app
 * started last. A class fixture logs in once on one data folder and submits the selfie. Tests that
 * restart the app on that folder reuse its stored duty data; site-device tests register a fresh
 * folder in multi-user mode. A check call is made due by rewriting the call times in the stored
 * PunchResponseData and saving it before the app is started again. The last tests skip the
 * screens, save hand-built call lists and resolve the services that read them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using BrivaVan.Host;
using BrivaVan.Interfaces;
using BrivaVan.Models;
using BrivaVan.Models.WebService;
using BrivaVan.ViewModels;
using Prism.Ioc;
using Xamarin.Forms;
using Xunit;

namespace BrivaVan.Tests
{
    /// <summary>
    /// Jobs 4 to 8 (book on and off, proof of presence, check calls, SOS, duty calls) as the user
    /// does them on the host against the back end, then the rules they rest on. Sam (PIN 5678,
    /// badge 04D4E5F6, hourly check calls) logs in once on one device before the tests book him
    /// off; the tests start the app again on it and make his check calls and SOS punches, which
    /// no other test looks at. A check call falls due when the test moves the stored call list's
    /// next check call to that time, as time passing would.
    /// </summary>
    public class DutyPunchTests : IClassFixture<DutyPunchTests.SamsDevice>
    {
        /// <summary>
        /// Selfie image for the device's "photo" command, taken from the back end's seed folder
        /// that is copied beside the test binaries.
        /// </summary>
        private static readonly string Photo = Path.Combine(AppContext.BaseDirectory, "backend", "seed", "logo.png");
        /// <summary>
        /// Data folder of the fixture's logged-in device. xUnit builds a new instance for each
        /// test, so _host and _runner belong to one test, but this folder is shared by all of them.
        /// </summary>
        private readonly string _samsFolder;
        /// <summary>
        /// Replaced by every Start, so every helper below reads whichever app was started last.
        /// </summary>
        private DeviceHost _host;
        private CommandRunner _runner;

        /// <summary>
        /// xUnit passes the one fixture instance that the whole class shares.
        /// </summary>
        public DutyPunchTests(SamsDevice device) => _samsFolder = device.Folder;

        /// <summary>
        /// Built once by xUnit before any test of the class runs; its constructor leaves the device
        /// logged in and past the selfie step.
        /// </summary>
        public class SamsDevice
        {
            public string Folder { get; } = NewFolder();

            public SamsDevice()
            {
                // The value is discarded; only the read matters, and it happens before any device
                // starts.
                _ = BackEndServer.Url;
                // A throwaway instance, used only to reach the private helpers. Folder is already
                // set here because property initializers run before the constructor body.
                var tests = new DutyPunchTests(this);
                tests.LogIn(Folder);
                // After a login the app shows the photo uploader, as the proof-of-presence test
                // asserts, so a selfie is sent to reach the home page.
                tests.Do($"photo {Photo}", "tap TakeSelfie", "tap Submit", "answer tap");
            }
        }

        /// <summary>
        /// The GUID in "N" format is 32 hex digits with no dashes, so each call names a new, empty
        /// folder.
        /// </summary>
        private static string NewFolder() => Path.Combine(Path.GetTempPath(), "brivavan-punch-" + Guid.NewGuid().ToString("N"));

        /// <summary>Registers a single-user device in the folder and Sam logs in (a book on).</summary>
        private void LogIn(string folder)
        {
            Start(folder);
            // "answer tap" closes the dialog that follows the login.
            Do("set ObnedorCode BRIVA01", "tap Authenticate", "set Pin 5678", "tap Login", "answer tap");
        }

        /// <summary>A site device: registered in multi-user mode, the supervisor sets the SIN and the badge reader.</summary>
        private void SiteDevice(string reader)
        {
            // A new folder each time, so a site registration never touches the shared device.
            Start(NewFolder());
            // Steps in order: the user mode before the code, the manager's credentials in a second
            // Authenticate, the reader flag named by the caller, then a GPS fix at the same point
            // Home uses.
            Do("set SelectedUserMode 1", "set ObnedorCode BRIVA01", "tap Authenticate", "set Username manager", "set Password Manager#1", "tap Authenticate",
                $"set {reader} true", "set SinEntry 100234", "tap Save", "gps 51.5072 -0.1276");
        }

        /// <summary>The app started (again) on Sam's device, at his site.</summary>
        private HomePageViewModel Home()
        {
            // Starts again without logging in, which relies on the fixture's stored login.
            Start(_samsFolder);
            Do("gps 51.5072 -0.1276");
            // Fails here if the stored login did not survive the restart.
            Assert.Equal("HomePage", Page);
            return ViewModel<HomePageViewModel>();
        }

        private void Start(string folder)
        {
            _host = DeviceHost.Start("App", folder);
            _runner = new CommandRunner(_host);
        }

        /// <summary>Runs the commands as typed, each to its end.</summary>
        private void Do(params string[] commands) => Phone.Do(_host, _runner, commands);

        private string Page => _host.TopPage()?.GetType().Name;

        /// <summary>
        /// Throws InvalidCastException when the top page is not bound to a T.
        /// </summary>
        private T ViewModel<T>() => (T)_host.TopPage().BindingContext;

        private T Resolve<T>() => _host.App.Container.Resolve<T>();

        private IApplicationProperties Properties => Resolve<IApplicationProperties>();

        /// <summary>
        /// Texts of the dialogs showing now, of one kind such as "alert" or "toast".
        /// </summary>
        private List<string> Shown(string kind) => _host.Dialogs.Showing().Where(d => d.Kind == kind).Select(d => d.Text).ToList();

        private string Text(string key) => Resolve<ITranslator>().GetValue(key);

        /// <summary>
        /// Builds the alert text the host reports for an error code. For example, 21 gives the
        /// translated "Info", " | ", the translated "ErrorCode_21", then " (21)".
        /// </summary>
        private string CodeAlert(int code) => $"{Text("Info")} | {Text("ErrorCode_" + code)} ({code})";

        /// <summary>
        /// Read again on every use; an edit to the returned object only reaches the app once it is
        /// saved under "PunchResponseData".
        /// </summary>
        private PunchResponseData Stored => Resolve<IConfigurationManager>().PunchResponseData;

        /// <summary>The punches the back end recorded from this device: request type, employee, call, by badge.</summary>
        private List<(int Type, int Employee, int? Call, bool ByBadge)> Punches()
        {
            // Taken from the app started last, so punches that other devices wrote to the shared
            // file are left out.
            var device = (string)Properties.GetValueForKey("ClockInDeviceId");
            // The whole file is read on each call. Tests count the punches before acting and skip
            // that many, because the fixture and earlier tests add punches for the same device.
            using var punches = JsonDocument.Parse(File.ReadAllText(Path.Combine(BackEndServer.DataFolder, "punches.json")));
            // A JSON null CallId becomes a null int rather than throwing in GetInt32.
            return punches.RootElement.EnumerateArray().Where(p => p.GetProperty("ClockInDeviceId").GetString() == device)
                .Select(p => (p.GetProperty("RequestType").GetInt32(), p.GetProperty("EmployeeId").GetInt32(),
                    p.GetProperty("CallId").ValueKind == JsonValueKind.Null ? (int?)null : p.GetProperty("CallId").GetInt32(), p.GetProperty("ByBadge").GetBoolean()))
                .ToList();
        }

        /// <summary>
        /// Moves the stored list's next check call (else its last) so that it is due (its
        /// operational time) in the given time, with half an hour either side; returns its time.
        /// </summary>
        private DateTime CheckCallDueIn(TimeSpan time)
        {
            var data = Stored;
            // Candidates are unmade check calls only: type 2 with no actual time.
            var checkCalls = data.DutyCallsReponse.callList.Where(c => c.type == 2 && c.actualTime == null).ToList();
            // Takes the earliest unmade call whose window has not closed. If every window has
            // closed, it takes the last unmade one, and Last throws if there is none.
            var call = checkCalls.Where(c => c.postTime > DateTime.UtcNow).OrderBy(c => c.operationalTime).FirstOrDefault() ?? checkCalls.Last();
            // Example: a time of 10 minutes gives now+10 min, a window from now−20 to now+40, so
            // the call is already inside its window.
            call.operationalTime = DateTime.UtcNow.Add(time);
            call.preTime = call.operationalTime.AddMinutes(-30);
            call.postTime = call.operationalTime.AddMinutes(30);
            // Writes the edited list back under the key the app stores it in; the caller must then
            // start the app again to show it.
            Properties.SaveProperty("PunchResponseData", Resolve<IJsonManager>().SerializeToJson(data));
            return call.operationalTime;
        }

        /// <summary>
        /// Exact DateTime match, so the value returned by CheckCallDueIn must be passed unchanged.
        /// Single throws if no call, or more than one, has that time.
        /// </summary>
        private DateTime? ActualTimeOfCallAt(DateTime operationalTime) => Stored.DutyCallsReponse.callList.Single(c => c.operationalTime == operationalTime).actualTime;

        [Fact]
        public void A_badge_books_on_and_off_on_a_site_device()
        {
            SiteDevice("IsIdCardScan");

            // On the menu the first scan only opens the NFC popup; the punch is made by the second
            // scan inside it.
            Do("tap MenuButtonTapped", "scan nfc 04D4E5F6");
            Assert.Equal("NFCPopup", Page);
            Do("scan nfc 04D4E5F6");
            Assert.Single(Punches());
            Do("back");
            // Two seconds of device time run between closing the popup and the book off.
            _host.Loop.RunFor(TimeSpan.FromSeconds(2));
            Do("tap BookOffbutton", "scan nfc 04D4E5F6");

            // Exactly two punches, both by badge for employee 1002, in this order.
            Assert.Equal(new[] { (10, 1002, true), (20, 1002, true) }, Punches().Select(p => (p.Type, p.Employee, p.ByBadge)));
        }

        [Fact]
        public void A_QR_badge_punches_and_opens_the_scanner_again_and_an_unknown_badge_gives_the_apps_error()
        {
            SiteDevice("IsQRCodeScan");

            Do("tap MenuButtonTapped", "scan qr 04D4E5F6");
            // After a QR punch the scanner page is back on top, ready for the next badge.
            Assert.Equal("ScannerPage", Page);
            Assert.Equal(new[] { (10, 1002, true) }, Punches().Select(p => (p.Type, p.Employee, p.ByBadge)));

            Do("wait", "scan qr 0BADBADGE");
            // An unknown badge gives the alert for code 21 and adds no punch.
            Assert.Contains(CodeAlert(21), Shown("alert"));
            Assert.Single(Punches());
        }

        [Fact]
        public void Proof_of_presence_asks_for_the_missing_selfie_then_uploads_it_and_goes_home()
        {
            // A new folder, so this login has no selfie yet and stops at the uploader page.
            LogIn(NewFolder());
            Assert.Equal("PhotosUploaderPage", Page);

            Do("tap Submit");
            // Submitting without a photo gives the alert for code 690.
            Assert.Contains(CodeAlert(690), Shown("alert"));
            Do("answer OK", $"photo {Photo}", "tap TakeSelfie", "tap Submit", "answer tap");

            Assert.Equal("HomePage", Page);
            Assert.True((bool)Properties.GetValueForKey("ProofOfPresenceDone"));
            using var received = JsonDocument.Parse(File.ReadAllText(Path.Combine(BackEndServer.DataFolder, "received.json")));
            // received.json is shared across tests, so the last record of this kind for this duty
            // call is the one checked.
            var proof = received.RootElement.EnumerateArray().Last(r => r.GetProperty("Kind").GetString() == "proofofpresence" && r.GetProperty("Key").GetString() == Stored.DutyCallId);
            Assert.True(proof.GetProperty("Data")[0].GetProperty("Stored").GetBoolean());
        }

        [Fact]
        public void An_expired_photo_token_gives_alert_705_and_goes_home()
        {
            var folder = NewFolder();
            LogIn(folder);
            var data = Stored;
            var expiry = DateTime.UtcNow.AddSeconds(70);
            // Keeps the token up to its "&se=" expiry parameter and appends a new expiry 70
            // seconds ahead and a signature of "x".
            data.ProofOfPresenceToken = data.ProofOfPresenceToken.Split("&se=")[0] + "&se=" + Uri.EscapeDataString(expiry.ToString("yyyy-MM-ddTHH:mm:ssZ")) + "&sig=x";
            Properties.SaveProperty("PunchResponseData", Resolve<IJsonManager>().SerializeToJson(data));
            // Started again so that the app reads the edited token.
            Start(folder);
            Assert.Equal("PhotosUploaderPage", Page);
            // Runs the device loop until less than 59 seconds of the token's life remain.
            _host.Loop.RunUntil(() => DateTime.UtcNow > expiry.AddSeconds(-59));

            Do($"photo {Photo}", "tap TakeSelfie", "tap Submit");

            Assert.Contains(CodeAlert(705), Shown("alert"));
            Do("answer OK");
            Assert.Equal("HomePage", Page);
            // The flag stays false after the failed upload.
            Assert.False((bool)Properties.GetValueForKey("ProofOfPresenceDone"));
        }

        [Fact]
        public void A_check_call_from_the_home_button_is_recorded_at_the_back_end_and_in_the_call_list()
        {
            // Started first, because CheckCallDueIn resolves services from the app; Home then
            // starts the app again so that it reads the edited list.
            Start(_samsFolder);
            var due = CheckCallDueIn(TimeSpan.FromMinutes(10));
            var home = Home();
            // The home page shows the due time in local time, with the check-mark icon.
            Assert.Equal(("icon-checkmark", due.ToLocalTime()), (home.MenuButtonIcon, home.NextCheckCall));
            var before = Punches().Count;

            // Enters the same SIN that the site devices save.
            Do("tap MenuButtonTapped", "set Sin 100234", "tap OnOkButtonTapped");

            Assert.Contains(Shown("toast"), t => t.EndsWith($"{Text("Info")} | {Text("CheckCall")} {Text("ErrorCode_0")}"));
            Assert.Equal((30, 1002), Punches().Skip(before).Select(p => (p.Type, p.Employee)).Single());
            // The call's actual time falls within the last minute.
            Assert.True(ActualTimeOfCallAt(due) > DateTime.UtcNow.AddMinutes(-1));
        }

        [Fact]
        public void A_check_call_falling_due_is_announced_and_made_from_its_popup()
        {
            Start(_samsFolder);
            // Due in eight seconds. The wait below ends at the toast or five seconds after the due
            // time, so it cannot hang.
            var due = CheckCallDueIn(TimeSpan.FromSeconds(8));
            Home();
            var before = Punches().Count;

            Func<bool> announced = () => Shown("toast").Any(t => t.EndsWith($"{Text("Important")} | {Text("CheckCallDue")}"));
            _host.Loop.RunUntil(() => announced() || DateTime.UtcNow > due.AddSeconds(5));
            Assert.True(announced());
            Do("answer tap");
            Assert.Equal("SinPopup", Page);
            Do("set Sin 100234", "tap OnOkButtonTapped");

            Assert.Equal((30, 1002), Punches().Skip(before).Select(p => (p.Type, p.Employee)).Single());
            Assert.NotNull(ActualTimeOfCallAt(due));
        }

        [Fact]
        public void The_SOS_button_sends_an_SOS_once_confirmed_or_on_a_site_device_with_the_PIN_given()
        {
            Home();
            var before = Punches().Count;

            Do("tap MenuButtonTapped Sos");
            // Before sending, the app shows the text after " | " in the last alert; the send only
            // goes out once it is answered OK.
            Assert.Equal(Text("SosMessage"), Shown("alert").Last().Split(" | ")[1]);
            Do("answer OK");

            Assert.Contains(CodeAlert(685), Shown("alert"));
            Assert.Equal((40, 1002), Punches().Skip(before).Select(p => (p.Type, p.Employee)).Single());

            // The host now points to a new site device, so Punches counts only its punches and no
            // skip is needed.
            SiteDevice("IsIdCardScan");
            // On the site device the PIN is asked for, and it decides the employee, here 1001.
            Do("tap MenuButtonTapped Sos", "set Pin 1234", "tap OnOkButtonTapped");

            Assert.Contains(CodeAlert(685), Shown("alert"));
            Assert.Equal((40, 1001), Punches().Select(p => (p.Type, p.Employee)).Single());
        }

        [Fact]
        public void The_duty_calls_list_shows_the_days_calls_and_makes_the_due_check_call()
        {
            Start(_samsFolder);
            // Due in one minute, so its window is already open and the button is enabled.
            var due = CheckCallDueIn(TimeSpan.FromMinutes(1));
            Home();
            var before = Punches().Count;

            Do("tap NavigateToCalls");
            // Gives the calls page 1.5 seconds to load its list.
            _host.Loop.RunFor(TimeSpan.FromSeconds(1.5));
            var calls = ViewModel<DutyCallsPageViewModel>();
            // Expected rows: calls whose time has passed or that have been made, newest first,
            // compared by id.
            Assert.Equal(Stored.DutyCallsReponse.callList.Where(c => c.operationalTime < DateTime.UtcNow || c.actualTime != null).OrderByDescending(c => c.operationalTime).Select(c => c.id),
                calls.CheckCallsList.Select(c => c.id));
            var bookOn = Stored.DutyCallsReponse.callList.Single(c => c.type == 1).operationalTime;
            // Being the oldest, the book on is the last row.
            Assert.StartsWith($"{Text("BookOn")} | {bookOn.ToLocalTime():HH:mm}", Rows().Last());
            Assert.True(calls.EnableCheckcallButton);

            Do("tap CheckcallButtonTapped");

            Assert.Equal((30, 1002), Punches().Skip(before).Select(p => (p.Type, p.Employee)).Single());
            // The made call's row shows its due time and its actual time as HH:mm.
            Assert.Contains($"{Text("CheckCall")} | {due.ToLocalTime():HH:mm} | {ActualTimeOfCallAt(due)?.ToLocalTime():HH:mm}", Rows());
        }

        /// <summary>The rows of the list as the screen shows them: the texts of their labels.</summary>
        private List<string> Rows() => _host.TopPage().Descendants().OfType<ListView>().Single().TemplatedItems.Cast<ViewCell>()
            .Select(r => string.Join(" | ", r.View.Descendants().OfType<Label>().Select(l => l.Text).Where(t => !string.IsNullOrEmpty(t)))).ToList();

        [Fact]
        public void The_duress_code_as_the_SIN_sends_an_SOS_where_another_invalid_SIN_is_refused()
        {
            Home();
            var before = Punches().Count;

            // 1234567 is refused with the alert for code 610 and no punch; 999999 then sends an
            // SOS.
            Do("tap MenuButtonTapped", "set Sin 1234567", "tap OnOkButtonTapped");
            Assert.Contains(CodeAlert(610), Shown("alert"));
            Assert.Equal(before, Punches().Count);
            Do("answer OK", "set Sin 999999", "tap OnOkButtonTapped");

            Assert.Contains(CodeAlert(685), Shown("alert"));
            Assert.Equal((40, 1002), Punches().Skip(before).Select(p => (p.Type, p.Employee)).Single());
        }

        /// <summary>A list of one check call, and a made one and a book on that never count, on a started app.</summary>
        private CheckCallUiInfo NextCheckCall(double preMinutes, double opMinutes, double postMinutes)
        {
            // Only the third call varies; the other two are a book on (type 1) and a check call
            // already made.
            var now = DateTime.UtcNow;
            Properties.SaveProperty("PunchResponseData", Resolve<IJsonManager>().SerializeToJson(new PunchResponseData
            {
                DutyCallsReponse = new DutyCallsReponse
                {
                    callList = new List<CallList>
                    {
                        new CallList { id = 1, type = 1, preTime = now.AddMinutes(-5), operationalTime = now.AddMinutes(1), postTime = now.AddMinutes(5) },
                        new CallList { id = 2, type = 2, preTime = now.AddMinutes(-5), operationalTime = now.AddMinutes(1), postTime = now.AddMinutes(5), actualTime = now },
                        new CallList { id = 3, type = 2, preTime = now.AddMinutes(preMinutes), operationalTime = now.AddMinutes(opMinutes), postTime = now.AddMinutes(postMinutes) },
                    }
                }
            }));
            // Reads the data that was just saved, with no restart.
            return Resolve<ICheckCallUiService>().GetCheckCallUiInfo();
        }

        [Fact]
        public void The_next_check_call_is_the_first_unmade_one_not_past_its_window_and_is_late_after_its_time()
        {
            Start(NewFolder());

            // The window opens in 10 minutes: "Due" text, disabled button, and Due counts seconds
            // to the call's time, between 39 and 40 minutes.
            var early = NextCheckCall(10, 40, 70);
            Assert.Equal((3, Text("Due"), false, "#00FFFFFF"), (early.CallList.id, early.DueText, early.EnableCheckCallButton, early.CheckCallButtonColor));
            Assert.InRange(early.Due, 39 * 60, 40 * 60);
            var inWindow = NextCheckCall(-10, 20, 50);
            Assert.Equal((3, Text("CheckCall"), true, "#22B80E"), (inWindow.CallList.id, inWindow.DueText, inWindow.EnableCheckCallButton, inWindow.CheckCallButtonColor));
            // Past its time but inside its window: Due then counts the seconds to the window's
            // end, between 19 and 20 minutes.
            var late = NextCheckCall(-40, -10, 20);
            Assert.Equal((3, true, "#FF4500"), (late.CallList.id, late.EnableCheckCallButton, late.CheckCallButtonColor));
            Assert.InRange(late.Due, 19 * 60, 20 * 60);
            // Once the window has closed, no call is returned.
            Assert.Null(NextCheckCall(-70, -40, -10).CallList);
        }

        /// <summary>A duty whose book off is due at the given time, made or not.</summary>
        private bool OnDuty(double bookOffPostHours, bool bookedOff, bool allowCallsOutsideTimeWindow)
        {
            // A book on made nine hours ago, and a book off whose window ends bookOffPostHours
            // from now.
            var now = DateTime.UtcNow;
            Properties.SaveProperty("PunchResponseData", Resolve<IJsonManager>().SerializeToJson(new PunchResponseData
            {
                AllowCallsOutsideTimeWindow = allowCallsOutsideTimeWindow,
                DutyCallsReponse = new DutyCallsReponse
                {
                    callList = new List<CallList>
                    {
                        new CallList { id = 1, type = 1, preTime = now.AddHours(-9.5), operationalTime = now.AddHours(-9), postTime = now.AddHours(-8.5), actualTime = now.AddHours(-9) },
                        new CallList { id = 2, type = 3, preTime = now.AddHours(bookOffPostHours - 1), operationalTime = now.AddHours(bookOffPostHours - 0.5), postTime = now.AddHours(bookOffPostHours), actualTime = bookedOff ? now : (DateTime?)null },
                    }
                }
            }));
            return Resolve<IConfigurationManager>().IsStillOnDuty;
        }

        [Fact]
        public void A_duty_lasts_until_its_book_off_or_the_end_of_its_window_eight_hours_later_when_calls_outside_it_are_allowed()
        {
            Start(NewFolder());
            // Nothing has been saved yet, so the device is not on duty.
            Assert.False(Resolve<IConfigurationManager>().IsStillOnDuty);

            // Book off not made and its window not yet ended: on duty. Once it is made, the duty
            // is over even when calls outside the window are allowed.
            Assert.True(OnDuty(1, false, false));
            Assert.False(OnDuty(1, true, true));
            // With the window ended an hour ago, the duty is over unless calls outside it are
            // allowed. That allowance lasts eight hours past the window's end: on at −7.9, off at
            // −8.1.
            Assert.False(OnDuty(-1, false, false));
            Assert.True(OnDuty(-1, false, true));
            Assert.True(OnDuty(-7.9, false, true));
            Assert.False(OnDuty(-8.1, false, true));
        }
    }
}
