/*
 * Fills a Prism container registry in two passes. RegisterServices binds each interface to an
 * implementation with one of three lifetimes: an object that already exists, one shared object
 * built on first use, or a new object on every resolve. RegisterPages maps each page class to a
 * navigation name. Both methods are static, keep no state and work only on the registry passed in.
 * Apart from the ready-made instances, these calls build nothing; the container builds each object
 * later, when a constructor or a navigation asks for it. Any interface a page's view model or a
 * service takes in its constructor has to be registered here or by the app itself, or resolving it
 * fails.
 */
using Acr.UserDialogs;
using Caltemex.Obnedor.Business.Forms;
using Caltemex.Obnedor.Business.FormsSchema;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Plugin.Multilingual;
using Plugin.Multilingual.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Prism.Ioc;
using BrivaVan.Features;
using BrivaVan.Features.Briefing;
using BrivaVan.Features.Duty;
using BrivaVan.Features.EmployeePortal;
using BrivaVan.Features.Form;
using BrivaVan.Features.PoP;
using BrivaVan.Features.Registration;
using BrivaVan.Features.SearchForWork;
using BrivaVan.Features.ServiceDelivery;
using BrivaVan.Interfaces;
using BrivaVan.Interfaces.Forms;
using BrivaVan.Services;
using BrivaVan.Services.HeartbeatService;
using BrivaVan.Services.LocationService;
using BrivaVan.Services.Webservice;
using BrivaVan.Settings;
using BrivaVan.Views;
using BrivaVan.Wrapper;
using Xamarin.Forms;

namespace BrivaVan.Utilities
{
    /// <summary>
    /// The services and pages that App and ManagerApp both register in RegisterTypes.
    /// </summary>
    public static class ContainerRegistrations
    {
        /// <summary>
        /// Services that keep state live once per app; workflows are made for each use.
        /// </summary>
        public static void RegisterServices(IContainerRegistry containerRegistry)
        {
            // These objects already exist when the line runs, read from the plugins' and
            // Xamarin.Forms' static accessors. Every consumer gets that very object, so code that
            // calls the static accessor directly shares state with code that injects the
            // interface. MessagingCenter.Instance is the hub that the static MessagingCenter
            // methods use, so messages sent either way reach the same subscribers.
            containerRegistry.RegisterInstance<IUserDialogs>(UserDialogs.Instance);
            containerRegistry.RegisterInstance<IMultilingual>(CrossMultilingual.Current);
            containerRegistry.RegisterInstance<IGeolocator>(CrossGeolocator.Current);
            containerRegistry.RegisterInstance<IPermissions>(CrossPermissions.Current);
            containerRegistry.RegisterInstance<IMessagingCenter>(MessagingCenter.Instance);

            // Each of these is built on its first resolve and then shared for the rest of the
            // app's life, so its fields look the same to every page and workflow. For example, the
            // PunchResponseData that LocationSelectionPageViewModel reads from
            // IConfigurationManager is the one object all view models see. A transient type that
            // one of these takes in its constructor is built once with it and kept for as long as
            // the singleton lives.
            containerRegistry.RegisterSingleton<ILoggingService, LoggingService>();
            containerRegistry.RegisterSingleton<IApplicationProperties, ApplicationProperties>();
            containerRegistry.RegisterSingleton<IJsonManager, JsonManager>();
            containerRegistry.RegisterSingleton<ITranslator, Translator>();
            containerRegistry.RegisterSingleton<IConfigurationManager, ConfigurationManager>();
            containerRegistry.RegisterSingleton<IAlertService, AlertService>();
            containerRegistry.RegisterSingleton<IActivityIndicatorService, ActivityIndicatorService>();
            containerRegistry.RegisterSingleton<ICredentials, Credentials>();
            containerRegistry.RegisterSingleton<IEncryptor, AesEncryptor>();
            containerRegistry.RegisterSingleton<IAppLockService, AppLockService>();
            containerRegistry.RegisterSingleton<IApplicationSyncStatus, ApplicationSyncStatus>();
            containerRegistry.RegisterSingleton<IXamarinApplication, XamarinApplication>();
            containerRegistry.RegisterSingleton<IXamarinFormsDeviceWrapper, XamarinFormsDeviceWrapper>();
            containerRegistry.RegisterSingleton<IDependencyServiceWrapper, DependencyServiceWrapper>();
            containerRegistry.RegisterSingleton<IPopupNavigationWrapper, PopupNavigationWrapper>();
            containerRegistry.RegisterSingleton<ITask, TaskWrapper>();
            containerRegistry.RegisterSingleton<IAutoMapper, AutoMapperWrapper>();
            containerRegistry.RegisterSingleton<ICommonContainer, CommonContainer>();
            containerRegistry.RegisterSingleton<IFormsSchemaFactory, FormsSchemaFactory>();
            containerRegistry.RegisterSingleton<IResourceDictionaryCreator, ResourceDictionaryCreator>();
            containerRegistry.RegisterSingleton<ILocationProvider, LocationProvider>();
            containerRegistry.RegisterSingleton<ICheckCallNotification, CheckCallNotification>();
            containerRegistry.RegisterSingleton<IScheduleTourOperation, ScheduleTourOperation>();
            containerRegistry.RegisterSingleton<IHeartbeatOperation, HeartbeatOperation>();
            // The REST service, REST client and network manager are shared too, so any workflow
            // below that takes them is handed the same objects, even though the workflow itself is
            // made anew.
            containerRegistry.RegisterSingleton<IRestService, RestService>();
            containerRegistry.RegisterSingleton<IRestClient, RestClient>();
            containerRegistry.RegisterSingleton<INetworkManager, NetworkManager>();

            // From here on, each resolve builds a new object, so a workflow or helper starts with
            // empty fields on every page or call that asks for it. State that must outlive one use
            // has to live in a singleton above. Turning one of these into a singleton would make
            // all its users share its fields; turning a singleton above into one of these would
            // give each user its own copy.
            containerRegistry.Register<IFormsSchemaJsonConvertor, FormsSchemaJsonConvertor>();
            containerRegistry.Register<IFormsSchemaService, FormsSchemaService>();
            containerRegistry.Register<IFeatureBaseWorkflow, FeatureBaseWorkflow>();
            containerRegistry.Register<IAppConfigWorkflow, AppConfigWorkflow>();
            containerRegistry.Register<IDutyPunchWorkflow, DutyPunchWorkflow>();
            containerRegistry.Register<ICheckCallPunchWorkflow, CheckCallPunchWorkflow>();
            containerRegistry.Register<ICheckCallUiService, CheckCallUiService>();
            containerRegistry.Register<IEmployeePortalWorkflow, EmployeePortalWorkflow>();
            containerRegistry.Register<ISearchForWorkWorkflow, SearchForWorkWorkflow>();
            containerRegistry.Register<IPopWorkflow, PopWorkflow>();
            containerRegistry.Register<ISaveBriefingWorkflow, SaveBriefingWorkflow>();
            containerRegistry.Register<ISaveTourWorkflow, SaveTourWorkflow>();
            containerRegistry.Register<ISaveTourLocationWorkFlow, SaveTourLocationWorkFlow>();
            containerRegistry.Register<ISaveIncidentWorkflow, SaveIncidentWorkflow>();
            containerRegistry.Register<ISaveSiteLocationWorkFlow, SaveSiteLocationWorkFlow>();
            containerRegistry.Register<ISaveFormSubmissionWorkflow, SaveFormSubmissionWorkflow>();
            containerRegistry.Register<ILoadFormWorkflow, LoadFormWorkflow>();
            containerRegistry.Register<IMandatoryAnswersWorkflow, MandatoryAnswersWorkflow>();
            containerRegistry.Register<IFormRetriever, FormRetriever>();
            containerRegistry.Register<IPushFormSubmission, PushFormSubmission>();
            containerRegistry.Register<IRandomiseTourService, RandomiseTourService>();
            containerRegistry.Register<ILocationSearchService, LocationSearchService>();
            containerRegistry.Register<IDutyPageGridItemSourceGenerator, DutyPageGridItemSourceGenerator>();
            containerRegistry.Register<IScannerService, ScannerService>();
            containerRegistry.Register<IMediaService, MediaService>();
            containerRegistry.Register<ICameraOptionsService, CameraOptionsService>();
            containerRegistry.Register<IFilenameGenerationService, FilenameGenerationService>();
            containerRegistry.Register<IFileConverter, FileConverter>();
            containerRegistry.Register<IMessagingService, MessagingService>();
            containerRegistry.Register<IPunchRequestGenerator, PunchRequestGenerator>();
            containerRegistry.Register<IFileUploadDownloadService, FileUploadDownloadService>();
            // Transient and stateless: each call of GetVersionedClassName reflects over the
            // assembly's types again, so a page class added later is found without any change
            // here.
            containerRegistry.Register<IVersionedClassNameProvider, VersionedClassNameProvider>();
            containerRegistry.Register<IPermissionHelper, PermissionHelper>();
            containerRegistry.Register<IScheduleTourTimerUiService, ScheduleTourTimerUiService>();
        }

        /// <summary>
        /// Every page that is reached by name; the view model is found by name.
        /// </summary>
        public static void RegisterPages(IContainerRegistry containerRegistry)
        {
            // RegisterForNavigation with no name registers each page under its class name, so
            // renaming a page class changes the string that callers navigate to. Navigating to a
            // name that is not listed here fails at run time.
            containerRegistry.RegisterForNavigation<AboutPage>();
            containerRegistry.RegisterForNavigation<AddEditLocationPage>();
            containerRegistry.RegisterForNavigation<AuditLocationPage>();
            containerRegistry.RegisterForNavigation<AuditPage>();
            containerRegistry.RegisterForNavigation<AuditsListPage>();
            containerRegistry.RegisterForNavigation<BriefingPage>();
            containerRegistry.RegisterForNavigation<CommentsPage>();
            containerRegistry.RegisterForNavigation<DutyCallsPage>();
            containerRegistry.RegisterForNavigation<DutyPage>();
            containerRegistry.RegisterForNavigation<EditPhotoPage>();
            containerRegistry.RegisterForNavigation<EmployeePage>();
            containerRegistry.RegisterForNavigation<FormListPage>();
            containerRegistry.RegisterForNavigation<FormPage>();
            containerRegistry.RegisterForNavigation<HomePage>();
            containerRegistry.RegisterForNavigation<IncidentHistoryPage>();
            containerRegistry.RegisterForNavigation<IncidentReportPage>();
            containerRegistry.RegisterForNavigation<IncidentTypesListPage>();
            containerRegistry.RegisterForNavigation<IncidentsListPage>();
            containerRegistry.RegisterForNavigation<LocationSelectionPage>();
            containerRegistry.RegisterForNavigation<LoginPage>();
            containerRegistry.RegisterForNavigation<MaintanenceSelectionPage>();
            containerRegistry.RegisterForNavigation<MoreDutyPage>();
            containerRegistry.RegisterForNavigation<NotesPage>();
            containerRegistry.RegisterForNavigation<ObnedorUserLoginPage>();
            containerRegistry.RegisterForNavigation<PhotosCollectionPage>();
            containerRegistry.RegisterForNavigation<PhotosUploaderPage>();
            containerRegistry.RegisterForNavigation<QuestionAnswerPage>();
            containerRegistry.RegisterForNavigation<RegistrationPage>();
            containerRegistry.RegisterForNavigation<RegistrationPageLocationManager>();
            containerRegistry.RegisterForNavigation<RequestForWorkPage>();
            containerRegistry.RegisterForNavigation<ScannerPage>();
            containerRegistry.RegisterForNavigation<SearchForWorkPage>();
            containerRegistry.RegisterForNavigation<SearchForWorkResultsPage>();
            containerRegistry.RegisterForNavigation<SettingsPage>();
            containerRegistry.RegisterForNavigation<SettingsPageLocationManager>();
            containerRegistry.RegisterForNavigation<SiteInfoPage>();
            containerRegistry.RegisterForNavigation<SiteTreePage>();
            containerRegistry.RegisterForNavigation<ThemeChangerPage>();
            containerRegistry.RegisterForNavigation<TourHistoryPage>();
            containerRegistry.RegisterForNavigation<TourLocationPage>();
            // The V184 pages sit next to their plain versions because VersionedClassNameProvider
            // may return either name. A back end of "18.4.0" gives 184, which is not above 184, so
            // it picks TourLocationPageV184; "18.5.0" gives 185, no versioned class qualifies, and
            // TourLocationPage is used. Both names must stay registered.
            containerRegistry.RegisterForNavigation<TourLocationPageV184>();
            containerRegistry.RegisterForNavigation<TourPage>();
            containerRegistry.RegisterForNavigation<ToursListPage>();
            // A further version such as ToursListPageV190 would need its own line here too. With
            // V184 and V190 both present, "18.7.0" gives 187 and the provider returns
            // ToursListPageV190, the lowest number not below 187, which navigates only if it is
            // registered.
            containerRegistry.RegisterForNavigation<ToursListPageV184>();
        }
    }
}
