// Stand-in for the Prism package (Prism.Forms 7.1), written from its callers.
namespace Prism
{
    using Prism.AppModel;
    using Prism.Ioc;
    using Prism.Mvvm;
    using Prism.Navigation;
    using Prism.Services;
    using Xamarin.Forms;

    /// <summary>
    /// The application: builds the container, lets the platform and the application register
    /// their types, builds view models from the container, then calls <see cref="OnInitialized"/>.
    /// </summary>
    public abstract class PrismApplicationBase : Application
    {
        private readonly IContainerExtension _containerExtension;

        /// <summary>
        /// Builds and fills the container, then calls <see cref="OnInitialized"/>.
        /// </summary>
        protected PrismApplicationBase(IPlatformInitializer initializer = null)
        {
            ViewModelLocationProvider.SetDefaultViewModelFactory((view, type) => CreateViewModel(view, type));
            _containerExtension = CreateContainerExtension();
            RegisterRequiredTypes(_containerExtension);
            initializer?.RegisterTypes(_containerExtension);
            RegisterTypes(_containerExtension);
            NavigationService = Container.Resolve<INavigationService>();
            OnInitialized();
        }

        /// <summary>
        /// Gets the container.
        /// </summary>
        public IContainerProvider Container => _containerExtension;

        /// <summary>
        /// Gets the application's navigation service, bound to no page: it navigates from the
        /// visible page.
        /// </summary>
        protected INavigationService NavigationService { get; }

        /// <summary>
        /// Creates the container.
        /// </summary>
        protected abstract IContainerExtension CreateContainerExtension();

        /// <summary>
        /// Registers the application's types.
        /// </summary>
        protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

        /// <summary>
        /// Called once the container is filled; usually navigates to the first page.
        /// </summary>
        protected abstract void OnInitialized();

        /// <summary>
        /// Registers what Prism supplies: the container itself, a navigation service per
        /// resolution and the page dialogs.
        /// </summary>
        protected virtual void RegisterRequiredTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterInstance<IContainerProvider>(_containerExtension);
            containerRegistry.RegisterInstance<IContainerRegistry>(_containerExtension);
            containerRegistry.RegisterInstance<IContainerExtension>(_containerExtension);
            containerRegistry.Register<INavigationService, PageNavigationService>();
            containerRegistry.RegisterSingleton<IPageDialogService, PageDialogService>();
        }

        /// <inheritdoc />
        protected override void OnResume()
        {
            base.OnResume();
            PageNavigationService.Invoke<IApplicationLifecycleAware>(PageNavigationService.GetVisiblePage(MainPage), a => a.OnResume());
        }

        /// <inheritdoc />
        protected override void OnSleep()
        {
            base.OnSleep();
            PageNavigationService.Invoke<IApplicationLifecycleAware>(PageNavigationService.GetVisiblePage(MainPage), a => a.OnSleep());
        }

        /// <summary>
        /// Builds the view model from the container, with a navigation service bound to the view's
        /// page handed to every dependency that takes one.
        /// </summary>
        private object CreateViewModel(object view, System.Type viewModelType)
        {
            var page = view as Page;
            for (var element = view as Element; page == null && element != null; element = element.Parent)
            {
                page = element as Page;
            }

            var navigationService = Container.Resolve<INavigationService>();
            if (navigationService is IPageAware pageAware)
            {
                pageAware.Page = page;
            }

            return Container.Resolve(viewModelType, (typeof(INavigationService), navigationService));
        }
    }
}
