// Stand-in for the Prism package (Prism.Forms 7.1), written from its callers.
namespace Prism.Navigation
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Prism.Ioc;
    using Prism.Mvvm;
    using Xamarin.Forms;

    /// <summary>
    /// Navigates by page names: an absolute URI (<c>app:///RootPage/HomePage</c>), or a path whose
    /// first page is a NavigationPage, replaces the main page and pushes the following pages into
    /// it; any other path pushes its pages onto the current NavigationPage. Errors are reported in
    /// the result, not thrown.
    /// </summary>
    public class PageNavigationService : INavigationService, IPageAware
    {
        private readonly IContainerProvider _container;

        /// <summary>
        /// True while this service pops a page; other pops (a page popping itself, the system
        /// back) are the device's, and the Popped handler tells the pages as Prism does.
        /// </summary>
        private static bool _popping;

        /// <summary>
        /// Creates a service that builds pages from the container.
        /// </summary>
        public PageNavigationService(IContainerProvider container)
        {
            _container = container;
        }

        /// <inheritdoc />
        public Page Page { get; set; }

        /// <inheritdoc />
        public Task<INavigationResult> GoBackAsync()
        {
            return GoBackAsync(null);
        }

        /// <inheritdoc />
        public Task<INavigationResult> GoBackAsync(INavigationParameters parameters)
        {
            return Run(async () =>
            {
                parameters = parameters ?? new NavigationParameters();
                var navigationPage = FindNavigationPage(Page ?? GetVisiblePage(Application.Current.MainPage));
                Page popped;
                _popping = true;
                try
                {
                    popped = navigationPage == null ? null : await navigationPage.PopAsync();
                }
                finally
                {
                    _popping = false;
                }

                if (popped == null)
                {
                    return false;
                }

                Invoke<INavigatedAware>(popped, p => p.OnNavigatedFrom(parameters));
                Invoke<INavigatedAware>(navigationPage.CurrentPage, p => p.OnNavigatedTo(parameters));
                Destroy(popped);
                return true;
            });
        }

        /// <inheritdoc />
        public Task<INavigationResult> NavigateAsync(string name)
        {
            return NavigateAsync(name, null);
        }

        /// <inheritdoc />
        public Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters)
        {
            return NavigateAsync(new Uri(name, UriKind.RelativeOrAbsolute), parameters);
        }

        /// <inheritdoc />
        public Task<INavigationResult> NavigateAsync(Uri uri)
        {
            return NavigateAsync(uri, null);
        }

        /// <inheritdoc />
        public Task<INavigationResult> NavigateAsync(Uri uri, INavigationParameters parameters)
        {
            return Run(async () =>
            {
                parameters = parameters ?? new NavigationParameters();
                var path = uri.IsAbsoluteUri ? uri.AbsolutePath : uri.OriginalString.Split('?')[0];
                var segments = new Queue<string>(path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries));
                if (segments.Count == 0)
                {
                    return false;
                }

                var current = Page ?? GetVisiblePage(Application.Current.MainPage);
                var firstType = PageNavigationRegistry.GetPageType(segments.Peek());
                if (uri.IsAbsoluteUri || current == null || typeof(NavigationPage).IsAssignableFrom(firstType))
                {
                    await ReplaceMainPage(segments, parameters);
                }
                else
                {
                    await Push(FindNavigationPage(current), segments, parameters);
                }

                return true;
            });
        }

        /// <summary>
        /// Gets the page the user sees: the top of the NavigationPage, if the page is one.
        /// </summary>
        internal static Page GetVisiblePage(Page page)
        {
            while (page is NavigationPage navigationPage && navigationPage.CurrentPage != null)
            {
                page = navigationPage.CurrentPage;
            }

            return page;
        }

        /// <summary>
        /// Calls the action on the page and on its view model, where they implement <typeparamref name="T"/>.
        /// </summary>
        internal static void Invoke<T>(Page page, Action<T> action) where T : class
        {
            if (page is T view)
            {
                action(view);
            }

            if (page?.BindingContext is T viewModel && !ReferenceEquals(viewModel, page))
            {
                action(viewModel);
            }
        }

        private static async Task<INavigationResult> Run(Func<Task<bool>> navigation)
        {
            var result = new NavigationResult();
            try
            {
                result.Success = await navigation();
            }
            catch (Exception ex)
            {
                result.Exception = ex;
            }

            return result;
        }

        /// <summary>
        /// Gets the NavigationPage holding the page; for a page outside any (a popup), the one the
        /// user sees.
        /// </summary>
        private static NavigationPage FindNavigationPage(Page page)
        {
            for (Element element = page; element != null; element = element.Parent)
            {
                if (element is NavigationPage navigationPage)
                {
                    return navigationPage;
                }
            }

            var visible = GetVisiblePage(Application.Current.MainPage);
            return visible == page ? visible as NavigationPage : FindNavigationPage(visible);
        }

        private static void Destroy(Page page)
        {
            if (page is NavigationPage navigationPage)
            {
                foreach (var child in navigationPage.Navigation.NavigationStack.Reverse().ToList())
                {
                    Destroy(child);
                }
            }

            Invoke<IDestructible>(page, d => d.Destroy());
        }

        private Page CreatePage(string name, INavigationParameters parameters)
        {
            if (PageNavigationRegistry.GetPageType(name) == null)
            {
                throw new KeyNotFoundException($"No page is registered for navigation under the name '{name}'.");
            }

            var page = (Page)_container.Resolve(typeof(object), name);
            if (ViewModelLocator.GetAutowireViewModel(page) == null)
            {
                ViewModelLocator.SetAutowireViewModel(page, true);
            }

            if (page is NavigationPage navigationPage)
            {
                navigationPage.Popped += OnDevicePopped;
            }

            Invoke<INavigatingAware>(page, p => p.OnNavigatingTo(parameters));
            return page;
        }

        /// <summary>
        /// A pop the device made: the popped page is left and the page under it is shown again.
        /// </summary>
        private static void OnDevicePopped(object sender, NavigationEventArgs e)
        {
            if (_popping)
            {
                return;
            }

            var parameters = new NavigationParameters();
            Invoke<INavigatedAware>(e.Page, p => p.OnNavigatedFrom(parameters));
            Invoke<INavigatedAware>(((NavigationPage)sender).CurrentPage, p => p.OnNavigatedTo(parameters));
            Destroy(e.Page);
        }

        private async Task ReplaceMainPage(Queue<string> segments, INavigationParameters parameters)
        {
            var application = Application.Current;
            var oldMainPage = application.MainPage;
            var root = CreatePage(segments.Dequeue(), parameters);
            var shown = new List<Page> { root };
            if (segments.Count > 0)
            {
                var navigationPage = root as NavigationPage
                    ?? throw new InvalidOperationException($"{root.GetType().Name} is not a NavigationPage and cannot hold {string.Join("/", segments)}.");
                while (segments.Count > 0)
                {
                    var page = CreatePage(segments.Dequeue(), parameters);
                    await navigationPage.PushAsync(page, false);
                    shown.Add(page);
                }
            }

            application.MainPage = root;
            Invoke<INavigatedAware>(GetVisiblePage(oldMainPage), p => p.OnNavigatedFrom(parameters));
            foreach (var page in shown)
            {
                Invoke<INavigatedAware>(page, p => p.OnNavigatedTo(parameters));
            }

            if (oldMainPage != null)
            {
                Destroy(oldMainPage);
            }
        }

        private async Task Push(NavigationPage navigationPage, Queue<string> segments, INavigationParameters parameters)
        {
            if (navigationPage == null)
            {
                throw new InvalidOperationException("Pages are pushed onto a NavigationPage, and the current page is not in one.");
            }

            while (segments.Count > 0)
            {
                var from = navigationPage.CurrentPage;
                var page = CreatePage(segments.Dequeue(), parameters);
                await navigationPage.PushAsync(page);
                Invoke<INavigatedAware>(from, p => p.OnNavigatedFrom(parameters));
                Invoke<INavigatedAware>(page, p => p.OnNavigatedTo(parameters));
            }
        }
    }
}
