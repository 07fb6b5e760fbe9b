/*
 * Registration, supervisor sign-in, login, log out and About are exercised on a host against the
 * shared back end. xUnit makes a new instance per test, and the constructor gives each instance
 * its own new folder and host, so every test starts on the registration page of an unregistered
 * device. Restart quits the app and starts a new host on the same folder, which shows the page a
 * fresh start chooses from what was saved. Alerts are read from the last shown dialog of kind
 * "alert", and expected texts come from the app's translator.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BrivaVan.Host;
using BrivaVan.Interfaces;
using Prism.Ioc;
using Xamarin.Forms;
using Xunit;

namespace BrivaVan.Tests
{
    /// <summary>
    /// Registering the device, the supervisor's sign-in, the employee's login and log out, and
    /// About, as the user does them on the host against the back end; then the start pages
    /// (App.SetInitialPage) these leave the device on. Each test has its own device. Alex (PIN
    /// 1234) books on at every login, which adds punches on the shared back end; the tests that
    /// look at his duty need it not booked off earlier in the run.
    /// </summary>
    public class RegistrationAndLoginTests
    {
        /// <summary>
        /// A unique folder per test, so no saved registration or login carries over between tests.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "brivavan-login-" + Guid.NewGuid().ToString("N"));
        private DeviceHost _host;
        private CommandRunner _runner;

        public RegistrationAndLoginTests()
        {
            // Read only for the getter's effect, before the first start; the value is discarded.
            _ = BackEndServer.Url;
            Start();
        }

        private void Start()
        {
            _host = DeviceHost.Start("App", _folder);
            _runner = new CommandRunner(_host);
        }

        /// <summary>The user leaves the app and starts it again.</summary>
        private void Restart()
        {
            // The app quits before the new host starts on the same folder, so only what the app
            // saved carries over.
            Do("quit");
            Start();
        }

        /// <summary>Runs the commands as typed, each to its end, and returns what the device printed.</summary>
        private string Do(params string[] commands) => Phone.Do(_host, _runner, commands);

        /// <summary>Runs the action on the device's loop to its end and returns what the device printed.</summary>
        private string Run(Action action) => Phone.Run(_host, action);

        private string Page => _host.TopPage()?.GetType().Name;

        /// <summary>
        /// The newest alert is used; it is null when none is showing.
        /// </summary>
        private string Alert => _host.Dialogs.Showing().LastOrDefault(d => d.Kind == "alert")?.Text;

        /// <summary>
        /// Resolved on each use, so after Restart the values come from the new host's container.
        /// </summary>
        private IApplicationProperties Properties => _host.App.Container.Resolve<IApplicationProperties>();

        private string Text(string key) => _host.App.Container.Resolve<ITranslator>().GetValue(key);

        /// <summary>
        /// For example, CodeAlert(605) gives "Info | ErrorCode_605 (605)" in the app's language,
        /// while CodeAlert(10, "InvalidCode") uses the InvalidCode text but still shows (10).
        /// </summary>
        private string CodeAlert(int code, string key = null) => $"{Text("Info")} | {Text(key ?? "ErrorCode_" + code)} ({code})";

        /// <summary>
        /// The log is shared by the whole run, so callers compare counts taken before and after
        /// rather than a fixed number.
        /// </summary>
        private static int Registrations() => File.ReadLines(Path.Combine(BackEndServer.DataFolder, "requests.log")).Count(r => r.Contains("/clockin/1.0/register"));

        /// <summary>
        /// Mode 0 goes straight to login; modes 1 and 2 go to the supervisor's sign-in, as the
        /// tests below show.
        /// </summary>
        private void Register(int userMode = 0) => Do($"set SelectedUserMode {userMode}", "set ObnedorCode BRIVA01", "tap Authenticate");

        /// <summary>Alex logs in and gives the selfie his site asks for at book on, which ends on the home page.</summary>
        private void LogIn()
        {
            // No and tap answer the prompts after login; the flow then ends on the selfie page.
            Do("set Pin 1234", "tap Login", "answer No", "answer tap");
            Assert.Equal("PhotosUploaderPage", Page);
            // The seed logo is used as the selfie; Submit and the final prompt lead to the home
            // page.
            Do($"photo {Path.Combine(AppContext.BaseDirectory, "backend", "seed", "logo.png")}", "tap TakeSelfie", "tap Submit", "answer tap");
            Assert.Equal("HomePage", Page);
        }

        [Fact]
        public void Registering_with_the_company_code_opens_login_with_the_companys_config_and_a_new_start_stays_there()
        {
            Assert.Equal("RegistrationPage", Page);

            Register();

            Assert.Equal("LoginPage", Page);
            Assert.True((bool)Properties.GetValueForKey("IsRegistered"));
            var config = _host.App.Container.Resolve<IConfigurationManager>().Config;
            // The configuration received at registration points the device at the test back end.
            Assert.Equal(1042, config.InstanceId);
            Assert.Equal(BackEndServer.Url, config.ZumeroUrl);
            Restart();
            Assert.Equal("LoginPage", Page);
        }

        [Fact]
        public void A_wrong_code_gives_the_apps_errors_and_leaves_the_device_unregistered()
        {
            Do("set ObnedorCode WRONG01", "tap Authenticate");

            // A wrong code shows two alerts in turn: code 10 with the InvalidCode text, then 987.
            Assert.Equal(CodeAlert(10, "InvalidCode"), Alert);
            Do("answer OK");
            Assert.Equal(CodeAlert(987), Alert);
            Do("answer OK");
            Assert.Equal("RegistrationPage", Page);
            // The default is needed because a failed registration may never write the key.
            Assert.False((bool)Properties.GetValueForKeyWithDefault("IsRegistered", false));
        }

        [Fact]
        public void Five_registration_failures_within_the_hour_lock_registration_even_for_the_right_code()
        {
            var appLock = _host.App.Container.Resolve<IAppLockService>();
            // Five failures stamped now fall inside the hour, so the next try is refused.
            for (int i = 0; i < 5; i++)
            {
                appLock.SaveRegistrationFailureTime(DateTime.UtcNow);
            }
            // Taken before the attempt, so the final check shows that no register request was
            // sent.
            int registrations = Registrations();

            Register();

            Assert.Equal($"{Text("Info")} | {Text("AppLocked")}", Alert);
            Do("answer OK");
            Assert.Equal("RegistrationPage", Page);
            Assert.Equal(registrations, Registrations());
        }

        [Fact]
        public void A_shared_device_needs_the_supervisors_password_then_opens_login_and_a_new_start_stays_there()
        {
            Register(2);
            Assert.Equal("ObnedorUserLoginPage", Page);

            // A wrong password gives code 401 and leaves the device on the sign-in page.
            Do("set Username manager", "set Password Wrong#123", "tap Authenticate");
            Assert.Equal(CodeAlert(401), Alert);
            Do("answer OK", "set Password Manager#1", "tap Authenticate");

            Assert.Equal("LoginPage", Page);
            Assert.True((bool)Properties.GetValueForKey("IsAuthenicated"));
            Restart();
            Assert.Equal("LoginPage", Page);
        }

        [Fact]
        public void A_multi_device_opens_settings_after_the_sign_in_and_asks_for_it_again_until_a_sin_is_saved()
        {
            // Mode 1 opens settings after the sign-in; until a number is saved there, a restart
            // asks for the sign-in again.
            Register(1);
            Do("set Username manager", "set Password Manager#1", "tap Authenticate");
            Assert.Equal("SettingsPage", Page);

            Restart();
            Assert.Equal("ObnedorUserLoginPage", Page);
            Do("set Username manager", "set Password Manager#1", "tap Authenticate", "set SinEntry 100234", "tap Save");
            Assert.Equal("HomePage", Page);

            Restart();
            Assert.Equal("HomePage", Page);
        }

        [Fact]
        public void Leaving_the_supervisors_sign_in_undoes_the_registration()
        {
            Register(2);
            Restart();
            Assert.Equal("ObnedorUserLoginPage", Page);

            // Backing out of the sign-in drops the registration, and the restart shows that this
            // was saved.
            Do("back");

            Assert.Equal("RegistrationPage", Page);
            Restart();
            Assert.Equal("RegistrationPage", Page);
        }

        [Fact]
        public void Login_refuses_an_empty_and_a_wrong_pin_then_books_on_and_a_new_start_opens_home_with_the_duty()
        {
            Register();
            // An empty PIN gives 605 and a wrong one 20.
            Do("tap Login");
            Assert.Equal(CodeAlert(605), Alert);
            Do("answer OK", "set Pin 9999", "tap Login");
            Assert.Equal(CodeAlert(20), Alert);
            Do("answer OK", "set Pin 1234", "tap Login");
            Assert.Equal("HomePage", Page);
            // Home shows first; the answers lead to the selfie page, and a restart returns there
            // until the selfie is sent.
            Do("answer No", "answer tap");
            Assert.Equal("PhotosUploaderPage", Page);

            Restart();
            Assert.Equal("PhotosUploaderPage", Page);
            Do($"photo {Path.Combine(AppContext.BaseDirectory, "backend", "seed", "logo.png")}", "tap TakeSelfie", "tap Submit", "answer tap");

            Restart();
            Assert.Equal("HomePage", Page);
            var home = (ViewModels.HomePageViewModel)_host.TopPage().BindingContext;
            // The menu no longer offers book on, so the employee is on duty.
            Assert.NotEqual(Text("BookOn"), home.MenuButtonText);
        }

        [Fact]
        public void Log_out_opens_login_and_a_new_start_stays_there()
        {
            Register();
            LogIn();

            // Yes confirms the log out.
            Do("tap Logout", "answer Yes");

            Assert.Equal("LoginPage", Page);
            Restart();
            Assert.Equal("LoginPage", Page);
        }

        [Fact]
        public void A_shared_device_opens_home_while_the_employee_is_on_duty()
        {
            Register(2);
            Do("set Username manager", "set Password Manager#1", "tap Authenticate");
            LogIn();

            Restart();

            Assert.Equal("HomePage", Page);
        }

        [Fact]
        public void About_opens_from_registration_login_and_home_and_its_link_goes_to_the_browser()
        {
            Do("tap NavigateToAboutPage");
            Assert.Equal("AboutPage", Page);
            // Searches the page's whole tree for the one tap recognizer on a label span; Single
            // fails the test if there is none or more than one.
            var link = Descendants(_host.TopPage()).OfType<Label>().SelectMany(l => l.FormattedText?.Spans ?? new List<Span>())
                .SelectMany(s => s.GestureRecognizers).OfType<TapGestureRecognizer>().Single();
            // The host prints "[device] opens" followed by the link, and Run captures that output.
            Assert.Contains($"[device] opens {link.CommandParameter}", Run(() => link.Command.Execute(link.CommandParameter)));
            Do("back");
            Register();
            Do("tap NavigateToAboutPage");
            Assert.Equal("AboutPage", Page);
            Do("back");
            LogIn();

            // On the home page the command is NavigateToAbout, not NavigateToAboutPage as on
            // registration and login.
            Do("tap NavigateToAbout");

            Assert.Equal("AboutPage", Page);
        }

        /// <summary>
        /// Depth first, each element before its logical children.
        /// </summary>
        private static IEnumerable<Element> Descendants(Element element) =>
            new[] { element }.Concat(((IElementController)element).LogicalChildren.SelectMany(Descendants));
    }
}
