/*
 * Drives the app the way a user would, on a device host started in a temp folder of its own, and
 * checks the result through the top page, its view model, the dialogs showing and services
 * resolved from the app's container. The constructor starts the host and a command runner bound to
 * it. Restart quits and starts a new host on the same folder, so only what the app saved there
 * carries over to later steps. Between them the tests cover keeping and using settings, switching
 * language with fallback texts, manual sync, reset and config refresh, SinEntry validation, and
 * theme colour changes.
 */
using System;
using System.IO;
using System.Linq;
using BrivaVan.Host;
using BrivaVan.Interfaces;
using BrivaVan.ViewModels;
using BrivaVan.Views;
using Prism.Ioc;
using Prism.Navigation;
using SQLite;
using Xamarin.Forms;
using Xunit;

namespace BrivaVan.Tests
{
    /// <summary>
    /// The settings page, manual sync and reset, the site SIN of a multi device, and the theme
    /// page, as the user does them on the host against the back end. Each test has its own
    /// device; the sync test logs Alex (PIN 1234) in, which books him on at the shared back end.
    /// </summary>
    public class SettingsTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own folder, database
        /// and saved properties.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "brivavan-settings-" + Guid.NewGuid().ToString("N"));
        private DeviceHost _host;
        private CommandRunner _runner;

        public SettingsTests()
        {
            // The value is discarded, so only the side effect of reading the property matters, and
            // the read happens before any host starts.
            _ = BackEndServer.Url;
            Start();
        }

        private void Start()
        {
            _host = DeviceHost.Start("App", _folder);
            // The runner is tied to one host, which is why Start replaces both together.
            _runner = new CommandRunner(_host);
        }

        /// <summary>The user leaves the app and starts it again, in a new process.</summary>
        private void Restart()
        {
            // The old host quits before a new one opens the same folder.
            Do("quit");
            // This static flag lives on in the test process across hosts, so it is reset by hand
            // for the new start to behave as a fresh process would.
            HomePage.NewConfigFileCheckDone = false;
            Start();
        }

        /// <summary>
        /// Returns what the device printed, so tests can assert on output such as the toast lines.
        /// </summary>
        private string Do(params string[] commands) => Phone.Do(_host, _runner, commands);

        /// <summary>Runs the action on the device's loop to its end and returns what the device printed.</summary>
        private string Run(Action action) => Phone.Run(_host, action);

        /// <summary>
        /// Null when no page is on top.
        /// </summary>
        private string Page => _host.TopPage()?.GetType().Name;

        /// <summary>
        /// Throws an invalid cast if the top page is bound to another view model type.
        /// </summary>
        private T ViewModel<T>() => (T)_host.TopPage().BindingContext;

        /// <summary>
        /// Only the most recent alert counts; null when none is showing.
        /// </summary>
        private string Alert => _host.Dialogs.Showing().LastOrDefault(d => d.Kind == "alert")?.Text;

        private T Resolve<T>() => _host.App.Container.Resolve<T>();

        /// <summary>
        /// Goes through the app's translator, so expected texts follow whichever language is
        /// current.
        /// </summary>
        private string Text(string key) => Resolve<ITranslator>().GetValue(key);

        /// <summary>
        /// Reads the whole back end request log on each call; a test compares the count before and
        /// after a restart to see whether one config fetch took place.
        /// </summary>
        private static int ConfigRequests() => File.ReadLines(Path.Combine(BackEndServer.DataFolder, "requests.log")).Count(r => r.Contains("/employeeapp/1.0/config"));

        /// <summary>A multi device is registered and the supervisor signs in, which opens settings.</summary>
        private void SignInOnMultiDevice()
        {
            // The first Authenticate uses the user mode and code, the second the supervisor's
            // credentials, and the assert makes every caller start on the settings page.
            Do("set SelectedUserMode 1", "set ObnedorCode BRIVA01", "tap Authenticate", "set Username manager", "set Password Manager#1", "tap Authenticate");
            Assert.Equal("SettingsPage", Page);
        }

        [Fact]
        public void Settings_are_kept_and_used_by_the_punch_the_location_and_the_toasts()
        {
            SignInOnMultiDevice();

            // Save both stores the values and leaves settings for home, which the next assert
            // checks.
            Do("set SelectedGPSAccuracy 2", "set ToastTimeoutValue 1", "set GpsTimerValue 45", "set IsIdCardScan true", "set SinEntry 100234", "tap Save");

            Assert.Equal("HomePage", Page);
            Do("tap MenuButtonTapped");
            Assert.Equal("NFCPopup", Page);
            // Back closes the popup, then a fixed position is fed to the device's GPS before the
            // location is read.
            Do("back", "gps 51.5 -0.12");
            Run(async () => await Resolve<ILocationProvider>().GetLocationAsync());
            // An accuracy choice of 2 is expected to reach the geolocator as a desired accuracy of
            // 100.
            Assert.Equal(100, _host.Geolocator.DesiredAccuracy);
            Run(async () => await Resolve<IAlertService>().DisplayNotification("Hello"));
            Assert.Contains(_host.Dialogs.Showing(), d => d.Kind == "toast");
            // With ToastTimeoutValue set to 1, the toast must be gone after 1.5 s of loop time.
            _host.Loop.RunFor(TimeSpan.FromSeconds(1.5));
            Assert.DoesNotContain(_host.Dialogs.Showing(), d => d.Kind == "toast");
            // Settings open again only after the supervisor signs in once more.
            Do("tap NavigateToSettings", "set Username manager", "set Password Manager#1", "tap Authenticate");
            var settings = ViewModel<SettingsPageViewModel>();
            // The five values are compared as one tuple, so a failure shows all of them at once.
            Assert.Equal((2, 1, 45, true, false), (settings.SelectedGPSAccuracy, settings.ToastTimeoutValue, settings.GpsTimerValue, settings.IsIdCardScan, settings.IsQRCodeScan));
        }

        [Fact]
        public void Another_language_rebuilds_the_pages_in_it_and_what_it_lacks_comes_from_the_apps_texts()
        {
            SignInOnMultiDevice();
            // The order matters: index 1 in this list is French.
            Assert.Equal(new[] { "en", "fr" }, ViewModel<SettingsPageViewModel>().LanguagesList.Select(l => l.Code));

            // Choosing a language, with no Save, is enough to rebuild the pages and land on home.
            Do("set SelectedLanguage 1");

            Assert.Equal("HomePage", Page);
            var home = ViewModel<HomePageViewModel>();
            Assert.EndsWith(" ... Paramètres", home.SettingsText);
            Assert.Equal("Prise de service", home.MenuButtonText);
            // This key is expected to stay in English after the switch, coming from the app's own
            // texts.
            Assert.Equal("Check call", Text("CheckCall"));
            Restart();
            // The chosen language is kept across a restart.
            Assert.Equal("fr", Resolve<IConfigurationManager>().CurrentLanguage.LanguageCode);
            Assert.Equal("À propos", Text("About"));

            // A default code that is not among the offered languages makes the next start fall
            // back to English.
            Resolve<IApplicationProperties>().SaveProperty("DefaultLanguageCode", "de");
            Restart();

            Assert.Equal("en", Resolve<IConfigurationManager>().CurrentLanguage.LanguageCode);
            Assert.Equal("About", Text("About"));
        }

        [Fact]
        public void Manual_sync_and_reset_bring_the_site_database_again_and_a_config_refresh_is_fetched_at_the_next_start()
        {
            // A PIN login that answers the two dialogs that follow it.
            Do("set ObnedorCode BRIVA01", "tap Authenticate", "set Pin 1234", "tap Login", "answer Yes", "answer tap");
            // The seed logo stands in as the selfie photo, and submitting it leads to home.
            Do($"photo {Path.Combine(AppContext.BaseDirectory, "backend", "seed", "logo.png")}", "tap TakeSelfie", "tap Submit", "answer tap");
            Assert.Equal("HomePage", Page);
            Do("tap NavigateToSettings");
            var database = Path.Combine(_folder, "site501.db3");

            Assert.Contains("[toast] Data sync completed.", Do("tap SyncDb"));
            using (var db = new SQLiteConnection(database))
            {
                // A table only this device has, used to tell a reset from a plain sync.
                db.Execute("CREATE TABLE LocalOnly (Id INTEGER)");
            }
            Assert.Contains("[toast] Data sync completed.", Do("tap ResetDataSync"));
            using (var db = new SQLiteConnection(database))
            {
                // After reset the local table is gone and the site's heartbeat table is there, so
                // the database was brought again from the site.
                Assert.Equal(0, db.ExecuteScalar<int>("SELECT COUNT(*) FROM sqlite_master WHERE name = 'LocalOnly'"));
                Assert.Equal(1, db.ExecuteScalar<int>("SELECT COUNT(*) FROM sqlite_master WHERE name = 'ServiceDelivery_Heartbeat'"));
            }

            // Baseline taken before the tap, because earlier starts in this test may already have
            // fetched config.
            int configRequests = ConfigRequests();
            Do("tap UpdateConfig");
            // The button stays disabled after the tap until the next start.
            Assert.False(ViewModel<SettingsPageViewModel>().UpdateConfigIsEnabled);
            Restart();
            // Exactly one more config request, made by the restart.
            Assert.Equal(configRequests + 1, ConfigRequests());
            Do("tap NavigateToSettings");
            Assert.True(ViewModel<SettingsPageViewModel>().UpdateConfigIsEnabled);
        }

        [Fact]
        public void A_sin_too_long_not_all_digits_or_empty_gives_the_apps_message_and_a_valid_one_is_saved_encrypted_for_home()
        {
            SignInOnMultiDevice();

            // Seven digits, a letter, and empty are each refused, while the six-digit value below
            // is accepted.
            foreach (var sin in new[] { "1002345", "10023a", "" })
            {
                Do($"set SinEntry {sin}", "tap Save");

                // The alert shows the translated Info title, then the translated message for code
                // 610 with the code in brackets.
                Assert.Equal($"{Text("Info")} | {Text("ErrorCode_610")} (610)", Alert);
                Do("answer OK");
                Assert.Equal("SettingsPage", Page);
            }
            Do("set SinEntry 100234", "tap Save");

            Assert.Equal("HomePage", Page);
            Assert.Equal("100234", ViewModel<HomePageViewModel>().Sin);
            Assert.Equal("100234", Resolve<ICredentials>().Sin);
            // The stored property is expected not to be the plain value.
            Assert.NotEqual("100234", Resolve<IApplicationProperties>().GetValueForKey("Sin"));
        }

        [Fact]
        public void A_colour_applied_on_the_theme_page_is_used_by_the_theme_and_kept_and_the_config_goes_by_mail()
        {
            SignInOnMultiDevice();
            // A valid SinEntry lets Save leave settings.
            Do("set SinEntry 100234", "tap Save");
            // A config fetched in this run (the sign-in's) makes every read of the config a fresh
            // copy until the next start, so the page's edits only hold on a later start.
            Restart();
            Run(async () => await Resolve<INavigationService>().NavigateAsync("ThemeChangerPage"));
            Assert.Equal("ThemeChangerPage", Page);

            // One invalid colour refuses the whole update, so the valid Main colour is not applied
            // either, as the next assert shows.
            Do("set Main #AA0000", "set HintText zz", "tap UpdateThemeButton");
            Assert.Equal($"{Text("Info")} | HintText Colour code is not valid", Alert);
            Assert.Equal("#1F3A5F", Resolve<IConfigurationManager>().Config.ThemeColours.Main);
            Do("answer OK", "set HintText #80212121", "tap UpdateThemeButton");

            Assert.Equal("HomePage", Page);
            // Reads the background colour setter of the frame style from the app's resources.
            Color FrameColour() => (Color)((Style)Application.Current.Resources["FrameStyle"]).Setters.Single(s => s.Property == VisualElement.BackgroundColorProperty).Value;
            Assert.Equal(Color.FromHex("#AA0000"), FrameColour());
            Restart();
            // The new colour is kept in the config and used again by the theme after a restart.
            Assert.Equal("#AA0000", Resolve<IConfigurationManager>().Config.ThemeColours.Main);
            Assert.Equal(Color.FromHex("#AA0000"), FrameColour());

            Run(async () => await Resolve<INavigationService>().NavigateAsync("ThemeChangerPage"));
            string mail = Do("tap SendEmailButton");
            // The mail has an empty recipient, the config subject, and the JSON as its body.
            Assert.Contains("[mail] to  | New Config json | {", mail);
            Assert.Contains("#AA0000", mail);
        }
    }
}
