using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Acr.UserDialogs;
using BrivaVan.Interfaces;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using PCLStorage;
using Plugin.Connectivity;
using Plugin.Geolocator;
using Plugin.Media;
using Plugin.Messaging;
using Plugin.Multilingual;
using Plugin.Permissions;
using Plugin.Toasts;
using Prism;
using Prism.Ioc;
using Prism.Navigation;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace BrivaVan.Host
{
    /// <summary>
    /// The phone: starts App or ManagerApp as MainActivity.OnCreate and the activity's lifecycle
    /// do, with its state in the data folder, and shows pages as the renderers would (on the
    /// platform, appearing and disappearing, the page in front printed when it changes).
    /// </summary>
    public sealed class DeviceHost
    {
        private static MainLoop _loop;
        private static CultureInfo _deviceCulture;
        private static DialogStack _dialogs;
        private Page _shown;
        private Page _top;
        private Dictionary<SKCanvasView, Rectangle> _painted = new Dictionary<SKCanvasView, Rectangle>();
        private DeviceHost(string dataFolder) => DataFolder = dataFolder;
        public MainLoop Loop => _loop;
        public DialogStack Dialogs => _dialogs;

        public string DataFolder { get; }

        public PrismApplicationBase App { get; private set; }

        public bool IsAsleep { get; private set; }

        public HostNfcScannerService Nfc { get; } = new HostNfcScannerService();

        public ConnectivityImplementation Connectivity { get; } = new ConnectivityImplementation();

        public GeolocatorImplementation Geolocator { get; } = new GeolocatorImplementation();

        public MediaImplementation Media { get; } = new MediaImplementation { IsCameraAvailable = true };

        /// <summary>
        /// Starts the app ("App" or "ManagerApp") on the data folder and runs the loop until the
        /// start has settled.
        /// </summary>
        public static DeviceHost Start(string appName, string dataFolder)
        {
            if (_loop == null)
            {
                _loop = new MainLoop();
                // The phone's language: this machine's, or British English where it has none.
                _deviceCulture = CultureInfo.CurrentUICulture.Equals(CultureInfo.InvariantCulture) ? new CultureInfo("en-GB") : CultureInfo.CurrentUICulture;
                TaskScheduler.UnobservedTaskException += (s, e) => MainLoop.Report("unobserved", e.Exception);
            }
            else
            {
                // A start is a new process: the app started before in this one went, with its
                // dialogs, its running work, its messaging-center subscribers (Xamarin.Forms'
                // own reset for tests) and its classes' static state (their flags, all false at
                // first, and the theme's dictionary).
                _loop.ForgetOperations();
                ((HostPlatformServices)Device.PlatformServices).Stopped = true;
                var statics = typeof(BrivaVan.App).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters)
                    .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    .Where(f => !f.IsInitOnly && !f.IsLiteral && (f.FieldType == typeof(bool) || f.FieldType == typeof(ResourceDictionary)));
                foreach (var field in statics)
                {
                    field.SetValue(null, field.FieldType == typeof(bool) ? (object)false : null);
                }
                typeof(MessagingCenter).GetMethod("ClearSubscribers", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
            }
            _dialogs = new DialogStack();
            var host = new DeviceHost(Path.GetFullPath(dataFolder));
            _loop.Enqueue(() => host.Launch(appName));
            host.Settle();
            return host;
        }

        /// <summary>
        /// Runs the loop until the work started has finished or waits for the user on a dialog it
        /// opened (10 s at most); a dialog already open before does not end it.
        /// </summary>
        public void Settle()
        {
            var before = _dialogs.Showing();
            _loop.RunUntilIdle(TimeSpan.FromMilliseconds(250), TimeSpan.FromSeconds(10), () => _dialogs.Showing().Except(before).Any());
        }

        /// <summary>The page in front: the top popup, else the top modal page, else the navigation's current page.</summary>
        public Page TopPage() => PopupNavigation.Instance.PopupStack.LastOrDefault() ?? ShownPage();

        public void Sleep()
        {
            if (!IsAsleep)
            {
                IsAsleep = true;
                Nfc.IsDispatching = false;
                Console.WriteLine("[device] the app goes to the background");
                App.SendSleep();
            }
        }

        public void Resume()
        {
            if (IsAsleep)
            {
                IsAsleep = false;
                Console.WriteLine("[device] the app comes back to the front");
                App.SendResume();
                Nfc.IsDispatching = true;
            }
        }

        /// <summary>
        /// The hardware back button: it cancels an open dialog; else the popup, else the page,
        /// handles it; else the navigation goes back as Prism does on a system back; on the first
        /// page the app goes to the background.
        /// </summary>
        public void Back()
        {
            var popup = PopupNavigation.Instance.PopupStack.LastOrDefault();
            var page = ShownPage();
            if (_dialogs.CancelNewest())
            {
                return;
            }
            if (popup != null)
            {
                var handles = popup.GetType().GetMethod("OnBackButtonPressed", BindingFlags.Instance | BindingFlags.NonPublic).DeclaringType.Assembly != typeof(Page).Assembly;
                if (!(handles && popup.SendBackButtonPressed()))
                {
                    PopupNavigation.Instance.PopAsync();
                }
            }
            else if (page != null && !page.SendBackButtonPressed())
            {
                if (page.Parent is NavigationPage navigationPage && navigationPage.Navigation.NavigationStack.Count > 1)
                {
                    App.Container.Resolve<INavigationService>().GoBackAsync();
                }
                else
                {
                    Console.WriteLine("[device] back leaves the app");
                    Sleep();
                }
            }
        }

        /// <summary>MainActivity.OnCreate for this machine, in its order, then the activity's start.</summary>
        private void Launch(string appName)
        {
            Directory.CreateDirectory(DataFolder);
            PopupNavigation.Instance = new PopupNavigationImpl();

            // Forms.Init
            var store = Directory.CreateDirectory(Path.Combine(DataFolder, "IsolatedStorage")).FullName;
            Device.PlatformServices = new HostPlatformServices(_loop, store);
            Device.Info = new HostScreen();
            Device.SetIdiom(TargetIdiom.Phone);
            Device.SetFlowDirection(FlowDirection.LeftToRight);
            DependencyService.Register<ISystemResourcesProvider, HostSystemResourcesProvider>();
            // As on Android, the properties are kept in the isolated storage, not among the local
            // files that the app deletes (ConfigurationManager.DeletePreviousSiteIdFiles); a data
            // folder of an older host has them at its top.
            if (File.Exists(Path.Combine(DataFolder, "PropertyStore.forms")) && !File.Exists(Path.Combine(store, "PropertyStore.forms")))
            {
                File.Move(Path.Combine(DataFolder, "PropertyStore.forms"), Path.Combine(store, "PropertyStore.forms"));
            }
            var properties = new FileDeserializer(Path.Combine(store, "PropertyStore.forms"));
            DependencyService.RegisterSingleton<IDeserializer>(properties);
            Console.WriteLine($"[device] data folder {DataFolder}, {properties.DeserializePropertiesAsync().Result.Count} properties saved");

            DependencyService.RegisterSingleton<IToastNotificator>(new HostToastNotificator(_dialogs));
            DependencyService.Register<IOrientationHandler, HostOrientationHandler>();
            DependencyService.Register<IKeyboardHelper, HostKeyboardHelper>();
            DependencyService.Register<IToastGenerator, HostToastGenerator>();
            DependencyService.Register<INotificationPlayer, HostNotificationPlayer>();
            UserDialogs.Instance = new UserDialogsImpl();

            BrivaVan.App.DefaultDatabasePath = Path.Combine(DataFolder, BrivaVan.App.DefaultAppDatabase);
            ManagerApp.DefaultDatabasePath = BrivaVan.App.DefaultDatabasePath;
            FileSystem.Current = new DesktopFileSystem(DataFolder);
            DependencyService.RegisterSingleton<INfcScannerService>(Nfc);

            // The device plug-ins, which Android builds for itself.
            CrossConnectivity.Current = Connectivity;
            CrossGeolocator.Current = Geolocator;
            Media.MediaFolder = Path.Combine(DataFolder, "Pictures");
            CrossMedia.Current = Media;
            CrossPermissions.Current = new PermissionsImplementation();
            CultureInfo.CurrentUICulture = CultureInfo.DefaultThreadCurrentUICulture = _deviceCulture;
            CrossMultilingual.Current = new MultilingualImplementation();
            CrossMessaging.Current = new HostMessaging();

            // LoadApplication
            App = appName == nameof(ManagerApp) ? (PrismApplicationBase)new ManagerApp(new HostInitializer()) : new App(new HostInitializer());
            Application.Current = App;
            _loop.AfterEach = ShowScreen;

            var configurationManager = App.Container.Resolve<IConfigurationManager>();
            Console.WriteLine($"[device] status bar colour {configurationManager.Config.ThemeColours.Main}");
            AppCenter.Start("{app-center-secret}", typeof(Analytics), typeof(Crashes));
            AppCenter.SetUserId(configurationManager?.Config?.InstanceId != null ? configurationManager.Config.InstanceId.ToString() : string.Empty);

            // The activity's OnStart and OnResume.
            App.SendStart();
            Nfc.IsDispatching = true;
        }

        private Page ShownPage()
        {
            Page page = null;
            for (var inner = App?.MainPage?.Navigation.ModalStack.LastOrDefault() ?? App?.MainPage; inner != null;)
            {
                page = inner;
                inner = page is NavigationPage n ? n.CurrentPage : page is FlyoutPage f ? f.Detail : (page as MultiPage<Page>)?.CurrentPage;
            }
            return page;
        }

        private static IEnumerable<Page> WithChildren(Page page)
        {
            var children = page is NavigationPage n ? (IEnumerable<Page>)n.Navigation.NavigationStack : page is FlyoutPage f ? new[] { f.Flyout, f.Detail } : (page as MultiPage<Page>)?.Children;
            return new[] { page }.Concat((children ?? new Page[0]).SelectMany(WithChildren));
        }

        /// <summary>
        /// What the renderers do after the UI thread's work: the pages are on the platform (their
        /// alerts go out), the page in front appears, and the screen is printed when it changes.
        /// </summary>
        private void ShowScreen()
        {
            var pages = App?.MainPage == null ? new Page[0] : new[] { App.MainPage }.Concat(App.MainPage.Navigation.ModalStack).SelectMany(WithChildren);
            foreach (var page in pages.Concat(PopupNavigation.Instance.PopupStack).Where(p => !p.IsPlatformEnabled).ToList())
            {
                page.IsPlatformEnabled = true;
            }
            var shown = ShownPage();
            if (shown != _shown)
            {
                _shown?.SendDisappearing();
                _shown = shown;
                _shown?.SendAppearing();
            }
            if (TopPage() != _top)
            {
                _top = TopPage();
                Console.WriteLine($"[screen] {_top?.GetType().Name ?? "nothing"}{(_top is PopupPage ? " (popup)" : string.Empty)}");
            }
            LayOut(_top);
        }

        /// <summary>
        /// The page in front laid out on the screen, its views on the platform; a canvas is
        /// painted when it is shown, and again when it becomes visible or the layout moves or
        /// resizes it (as the photo question's does once its camera button hides).
        /// </summary>
        private void LayOut(Page page)
        {
            var painted = new Dictionary<SKCanvasView, Rectangle>();
            if (page != null)
            {
                foreach (var element in page.Descendants().OfType<VisualElement>().Where(e => !e.IsPlatformEnabled))
                {
                    element.IsPlatformEnabled = true;
                }
                page.Layout(new Rectangle(Point.Zero, Device.Info.ScaledScreenSize));
                foreach (var canvas in page.Descendants().OfType<SKCanvasView>().Where(c => c.Width > 0 && c.Height > 0 && IsShown(c)))
                {
                    painted[canvas] = canvas.Bounds;
                    if (!_painted.TryGetValue(canvas, out var bounds) || bounds != canvas.Bounds)
                    {
                        canvas.InvalidateSurface();
                    }
                }
            }
            _painted = painted;
        }

        /// <summary>Whether the view is on the screen: it and each of its parents are visible.</summary>
        public static bool IsShown(Element element) => element == null || (!(element is VisualElement v) || v.IsVisible) && IsShown(element.Parent);
    }
}
