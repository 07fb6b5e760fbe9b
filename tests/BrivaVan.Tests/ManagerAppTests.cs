/*
 * Drives ManagerApp through the host as its user would, one new device folder per test, and checks
 * the outcome on the page shown, the open dialogs, the app's stored properties, the back end's
 * request log, its site database and its employees file. The constructor sets an en-GB UI culture
 * and starts the device, and Dispose dismisses dialogs left open and puts both UI cultures back.
 * Steps go through Do, which runs typed commands on the device loop to their end, while WaitFor
 * pumps the loop for background work such as site sync. Expected alerts are built from the app's
 * own translator as "title | message".
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using BrivaVan.Data;
using BrivaVan.Host;
using BrivaVan.Interfaces;
using BrivaVan.Models;
using BrivaVan.Models.WebService;
using BrivaVan.Utilities;
using BrivaVan.ViewModels;
using Prism.Ioc;
using SQLite;
using Xamarin.Forms;
using Xunit;

namespace BrivaVan.Tests
{
    /// <summary>
    /// ManagerApp's jobs on the host, each on a device of its own with an English device language,
    /// against the shared back end. Locations are added under site 100234's "Car park" with names
    /// of their own, and the badge is given to Chris (PIN 2468), whom no other test gives one.
    /// </summary>
    public class ManagerAppTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each fact, so this GUID-named folder gives every test an
        /// empty data folder of its own.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "brivavan-manager-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Both cultures are captured before the constructor changes anything, so Dispose can
        /// restore exactly what the test started with.
        /// </summary>
        private readonly CultureInfo _culture = CultureInfo.CurrentUICulture, _defaultCulture = CultureInfo.DefaultThreadCurrentUICulture;
        private DeviceHost _host;
        private CommandRunner _runner;

        public ManagerAppTests()
        {
            // The value is discarded: the property is read only so the shared back end is ready
            // before the app starts.
            _ = BackEndServer.Url;
            // Set before Start so the app comes up in English and the translated texts the tests
            // compare against are the English ones.
            CultureInfo.CurrentUICulture = new CultureInfo("en-GB");
            Start();
        }

        public void Dispose()
        {
            // Dialogs go first, while this test's host is still the current one.
            DismissDialogs();
            CultureInfo.CurrentUICulture = _culture;
            CultureInfo.DefaultThreadCurrentUICulture = _defaultCulture;
        }

        /// <summary>
        /// Starts the device on this test's folder. Dialogs still open from an earlier test's app
        /// are dismissed, as they would be gone with that app.
        /// </summary>
        private void Start()
        {
            _host = DeviceHost.Start("ManagerApp", _folder);
            _runner = new CommandRunner(_host);
            // Done after the new host exists, so dialogs from the app an earlier test left running
            // are not seen by this one.
            DismissDialogs();
        }

        private void DismissDialogs()
        {
            // CancelNewest returns false once nothing is left to cancel, so the loop empties the
            // stack newest first; Settle after each cancel lets the app react before the next.
            while (_host.Dialogs.CancelNewest())
            {
                _host.Settle();
            }
        }

        private void Do(params string[] commands) => Phone.Do(_host, _runner, commands);

        /// <summary>
        /// Null when no page is on top.
        /// </summary>
        private string Page => _host.TopPage()?.GetType().Name;

        /// <summary>
        /// The cast throws if the page on top is bound to another view model type, so a wrong page
        /// fails here.
        /// </summary>
        private T ViewModel<T>() => (T)_host.TopPage().BindingContext;

        /// <summary>
        /// Only the newest open alert counts, so an older alert still under it doesn't affect the
        /// asserts.
        /// </summary>
        private string Alert => _host.Dialogs.Showing().LastOrDefault(d => d.Kind == "alert")?.Text;

        /// <summary>
        /// Resolved on every call from the running app, so after a restart or a language change it
        /// reads the translator in use.
        /// </summary>
        private string Text(string key) => _host.App.Container.Resolve<ITranslator>().GetValue(key);

        /// <summary>
        /// Each round runs 100 ms of loop time, for at most 100 rounds, about 10 seconds; the final
        /// assert fails the test if the condition never held.
        /// </summary>
        private void WaitFor(Func<bool> done)
        {
            for (int i = 0; i < 100 && !done(); i++)
            {
                _host.Loop.RunFor(TimeSpan.FromMilliseconds(100));
            }
            Assert.True(done());
        }

        /// <summary>
        /// Company code, user and default password are the ones the shared back end accepts;
        /// another password gives its 401.
        /// </summary>
        private void SignIn(string password = "Manager#1") =>
            Do("set ObnedorCode BRIVA01", "set Username manager", $"set Password {password}", "tap Authenticate");

        /// <summary>Signs in, opens the site tree and chooses site 100234, then waits for its sync.</summary>
        private void OpenSite()
        {
            SignIn();
            Do("tap NavigateToSiteTreePage", "set Sin 100234", "tap SelectSite");
            // Both must hold: the "Car park" row shows the site's locations are listed, and the
            // sync that follows the choice has finished.
            WaitFor(() => ViewModel<SiteTreePageViewModel>().Locations?.Any(l => l.Name == "Car park") == true && !SyncService.IsSyncRunning);
        }

        /// <summary>A tap on the site tree's row of this location.</summary>
        private void TapRow(string name) =>
            Do($"tap Locations {ViewModel<SiteTreePageViewModel>().Locations.Select(l => l.Name).ToList().IndexOf(name) + 1}");

        /// <summary>
        /// Resolved from the current container, so after Start() it is the new app's service.
        /// </summary>
        private ISyncService SyncService => _host.App.Container.Resolve<ISyncService>();

        /// <summary>
        /// Counts back-end requests to the manager login path; tests compare counts taken before
        /// and after a step to tell whether the app called the back end.
        /// </summary>
        private static int ManagerLogins() => File.ReadLines(Path.Combine(BackEndServer.DataFolder, "requests.log")).Count(l => l.Contains("/managerapp/1.0/login"));

        private static int ServerRows(string sql, params object[] args)
        {
            // Reads the back end's own site database directly, with a connection opened and
            // disposed on each call.
            using var db = new SQLiteConnection(Path.Combine(BackEndServer.DataFolder, "sites", "site501.db3"));
            return db.ExecuteScalar<int>(sql, args);
        }

        [Fact]
        public void Sign_in_opens_the_maintenance_menu()
        {
            // The toolbar's picker (iOS), opened and left without a choice, leaves sign-in enabled.
            Do("tap DisplayToolBarPicker");
            SignIn();

            Assert.Equal("MaintanenceSelectionPage", Page);
            Assert.True((bool)_host.App.Container.Resolve<IApplicationProperties>().GetValueForKey("IsRegistered"));
        }

        [Fact]
        public void A_wrong_password_gives_the_servers_message_and_the_registration_lock_holds()
        {
            // A wrong password is refused by the back end.
            SignIn("Wrong#1");

            Assert.Equal("RegistrationPageLocationManager", Page);
            Assert.Equal($"{Text("Info")} | {Text("ErrorCode_401")} (401)", Alert);
            // Guards the assert above: with an empty translation the alert could match by
            // accident.
            Assert.False(string.IsNullOrEmpty(Text("ErrorCode_401")));
            Do("answer OK");

            var properties = _host.App.Container.Resolve<IApplicationProperties>();
            // Failure time now and a count of 5 put the app in its locked state without making
            // five failed requests.
            properties.SaveProperty("RegistrationFailureTime", DateTime.UtcNow.ConvertToUnixTimestamp().ToString());
            properties.SaveProperty("FailureCount", 5);
            int logins = ManagerLogins();
            SignIn();

            Assert.Equal("RegistrationPageLocationManager", Page);
            Assert.Equal($"{Text("Info")} | {Text("AppLocked")}", Alert);
            // An unchanged count shows the locked app never sent the login.
            Assert.Equal(logins, ManagerLogins());
        }

        [Fact]
        public void A_new_start_checks_the_password_here_until_the_token_expires_which_clears_the_site_data()
        {
            OpenSite();
            Do("quit");
            // Same folder, so the new app keeps the stored user, token and site data.
            Start();
            int logins = ManagerLogins();

            Assert.Equal("manager", ViewModel<RegistrationPageLocationManagerViewModel>().Username);
            Do("set Password Manager#1", "tap Authenticate");
            Assert.Equal("MaintanenceSelectionPage", Page);
            // The sign-in succeeded with no new login request, so the password was checked on the
            // device.
            Assert.Equal(logins, ManagerLogins());

            var container = _host.App.Container;
            // Written straight to the device database, so no sync has sent it.
            var unsynced = new ServiceDelivery_Location { Id = Guid.NewGuid(), SiteId = 501, Name = "Not synced" };
            DependencyService.Get<IDataService>().Insert(unsynced);
            // A token whose expiry is a minute in the past, serialized and encrypted the way the
            // app stores it.
            string token = container.Resolve<IJsonManager>().SerializeToJson(new UserAuthTokenDecrypt { InstanceId = 1042, Username = "manager", ExpiaryDateTime = DateTime.UtcNow.AddMinutes(-1) });
            container.Resolve<IApplicationProperties>().SaveProperty("ManagerUserAuthToken", container.Resolve<IEncryptor>().Encrypt(token));
            Do("quit");
            Start();
            WaitFor(() => !SyncService.IsSyncRunning);

            // After the start with the expired token the unsynced location is gone from the
            // device...
            Assert.Null(DependencyService.Get<IDataService>().GetSiteLocation(unsynced.Id.ToString()));
            // ...and never reached the back end, whose table keeps Ids as GUID bytes.
            Assert.Equal(0, ServerRows("SELECT COUNT(*) FROM ServiceDelivery_Location WHERE Id = ?", unsynced.Id.ToByteArray()));
            Do("set Password Manager#1", "tap Authenticate");
            Assert.Equal("MaintanenceSelectionPage", Page);
            // Now the password goes to the back end: exactly one new login request.
            Assert.Equal(logins + 1, ManagerLogins());
        }

        [Fact]
        public void Menu_entries_open_their_pages_and_log_out_returns_to_sign_in()
        {
            SignIn();

            foreach (var (command, page) in new[] { ("NavigateToSiteTreePage", "SiteTreePage"), ("NavigateToEmployeePage", "EmployeePage"), ("NavigateToSettings", "SettingsPageLocationManager"), ("NavigateToAboutPage", "AboutPage") })
            {
                Do($"tap {command}");
                Assert.Equal(page, Page);
                // Back from each page must land on the menu again before the next entry is tried.
                Do("back");
                Assert.Equal("MaintanenceSelectionPage", Page);
            }

            // Logout asks first; Yes confirms it.
            Do("tap Logout", "answer Yes");
            Assert.Equal("RegistrationPageLocationManager", Page);
            Assert.Equal(string.Empty, ViewModel<RegistrationPageLocationManagerViewModel>().Username);
        }

        [Fact]
        public void The_site_tree_takes_a_SIN_syncs_the_site_and_lists_its_locations_a_level_at_a_time()
        {
            OpenSite();

            Assert.Contains("Ground floor", ViewModel<SiteTreePageViewModel>().Locations.Select(l => l.Name));
            TapRow("Ground floor");
            var level = ViewModel<SiteTreePageViewModel>();
            // The path shows the level opened; its rows are that level's children, and the
            // top-level "Car park" is not among them.
            Assert.Equal("Ground floor", level.LocationPath);
            Assert.Contains("Reception", level.Locations.Select(l => l.Name));
            Assert.DoesNotContain("Car park", level.Locations.Select(l => l.Name));
        }

        [Fact]
        public void An_invalid_or_unknown_SIN_gives_the_apps_message()
        {
            SignIn();
            Do("tap NavigateToSiteTreePage", "set Sin 999999", "tap SelectSite");
            // 999999 is refused by the app with code 610.
            Assert.Equal($"{Text("Info")} | {Text("ErrorCode_610")} (610)", Alert);

            // The OK closes the 610 alert before the next SIN is tried.
            Do("answer OK", "set Sin 100999", "tap SelectSite");
            // The company's texts come with the next start: until then a code with no text of its own reads as unexpected.
            Assert.Equal($"{Text("Info")} | {Text("UnexpectedError")} (22)", Alert);
            // A refused SIN leaves no site details stored.
            Assert.Null(_host.App.Container.Resolve<IConfigurationManager>().SiteDetailsResponseData);
        }

        [Fact]
        public void A_location_added_with_its_tag_and_position_reaches_the_back_end()
        {
            OpenSite();
            // A random name keeps runs against the shared back end apart.
            string name = "Bay " + Guid.NewGuid().ToString("N").Substring(0, 8);
            TapRow("Car park");
            Do("tap AddLocation", $"set LocationName {name}", "set SelectedLocationType Car park",
                "scan nfc 04ABCDEF01", "answer OK", "gps 51.5 -0.12", "tap GetCoordinate", "tap SaveLocation");

            Assert.Equal("SiteTreePage", Page);
            Assert.Contains(name, ViewModel<SiteTreePageViewModel>().Locations.Select(l => l.Name));
            // The position is stored as millionths of a degree: 51.5 becomes 51,500,000. ParentId
            // is the Car park row tapped first, and TagTypeId 1 is an NFC tag.
            WaitFor(() => ServerRows("SELECT COUNT(*) FROM ServiceDelivery_Location WHERE Name = ? AND TagTypeId = 1 AND TagCode = '04ABCDEF01' AND GPSLatitude = 51500000 AND ParentId = ?",
                name, new Guid("a1000000-0000-4000-8000-000000000002").ToByteArray()) == 1);
        }

        [Fact]
        public void A_location_needs_a_name_and_an_edit_replaces_its_tag_after_asking()
        {
            OpenSite();
            string name = "Bay " + Guid.NewGuid().ToString("N").Substring(0, 8);
            TapRow("Car park");
            // Saving with no name keeps the page open and alerts EmptyName.
            Do("tap AddLocation", "tap SaveLocation");
            Assert.Equal($"{Text("Info")} | {Text("EmptyName")}", Alert);
            Assert.Equal("AddEditLocationPage", Page);

            Do("answer OK", $"set LocationName {name}", "scan nfc 04ABCDEF02", "answer OK", "tap SaveLocation");
            TapRow(name);
            Do("tap EditLocation");
            // An opened location can't be saved before anything has changed.
            Assert.False(ViewModel<AddEditLocationPageViewModel>().SaveLocationCommand.CanExecute());
            Do("tap ScanQR", "scan qr GATE-QR-7");
            // The location already has an NFC tag, so scanning a QR code asks before replacing it.
            Assert.Equal($"{Text("ConfirmationRequired")} | {Text("OverwritePrompt")}", Alert);
            Do("answer Yes", "answer OK", $"set LocationName {name} north", "tap SaveLocation");

            Assert.Equal($"Car park > {name} north", ViewModel<SiteTreePageViewModel>().LocationPath);
            var stored = DependencyService.Get<IDataService>().GetSiteLocations(null, "501").Single(l => l.Name == name + " north");
            // The QR code replaced the NFC tag, with tag type 2.
            Assert.Equal(("GATE-QR-7", 2), (stored.TagCode, stored.TagTypeId));
        }

        [Fact]
        public void A_badge_given_to_a_PIN_is_the_employees_badge_at_the_back_end()
        {
            // A fresh badge code starting with "04", so the check can't pass on a value left by an
            // earlier run.
            string badge = "04" + Guid.NewGuid().ToString("N").Substring(0, 8).ToUpperInvariant();
            SignIn();
            Do("tap NavigateToEmployeePage", "set PinCode 2468", $"scan nfc {badge}", "answer OK", "tap ConfirmButtonTapped");

            Assert.Equal($"{Text("Info")} | {Text("SuccessfullySubmitted")}", Alert);
            var employees = JsonNode.Parse(File.ReadAllText(Path.Combine(BackEndServer.DataFolder, "employees.json"))).AsArray();
            // The back end's employees file now holds the badge under PIN 2468.
            Assert.Equal(badge, (string)employees.Single(e => (string)e["Pin"] == "2468")["Badge"]);
        }

        [Fact]
        public void A_badge_needs_a_PIN_and_a_code_and_an_unknown_PIN_is_refused()
        {
            SignIn();
            Do("tap NavigateToEmployeePage", "tap ConfirmButtonTapped");
            // With neither PIN nor code the back end's 620 comes back.
            Assert.Equal($"{Text("Info")} | {Text("ErrorCode_620")} (620)", Alert);

            Do("answer OK", "set PinCode 9999", "tap ConfirmButtonTapped");
            // With a PIN but no code the app alerts EmployeeCodeEmpty.
            Assert.Equal($"{Text("Info")} | {Text("EmployeeCodeEmpty")}", Alert);

            Do("answer OK", "tap ScanQR", "scan qr QR-9999", "answer OK", "tap ConfirmButtonTapped");
            Assert.Equal($"{Text("Info")} | {Text("TryAgain")}", Alert);
            // A PIN the back end doesn't know gives TryAgain, and both entries stay filled in for
            // another go.
            Assert.Equal(("9999", "QR-9999"), (ViewModel<EmployeePageViewModel>().PinCode, ViewModel<EmployeePageViewModel>().EmployeeCode));
        }

        [Fact]
        public void Settings_changes_the_language_and_returns_to_the_menu_in_it()
        {
            SignIn();
            // Index 1 of the language list; the asserts below show it is French, and choosing it
            // alone returns to the menu.
            Do("tap NavigateToSettings", "set SelectedLanguage 1");

            Assert.Equal("MaintanenceSelectionPage", Page);
            // Only the end of the text is checked, so anything before "Paramètres" doesn't matter.
            Assert.EndsWith("Paramètres", ViewModel<MaintanenceSelectionPageViewModel>().SettingsText);
            Assert.Equal("fr", _host.App.Container.Resolve<IConfigurationManager>().DefaultLanguageCode);
        }

        [Fact]
        public void About_opens_from_sign_in_and_from_the_menu()
        {
            // About opens before sign-in too.
            Do("tap NavigateToAboutPage");
            Assert.Equal("AboutPage", Page);

            Do("back");
            SignIn();
            Do("tap NavigateToAboutPage");
            Assert.Equal("AboutPage", Page);
        }
    }
}
