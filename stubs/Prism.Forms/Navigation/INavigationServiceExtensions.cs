// Stand-in for the Prism package (Prism.Forms 7.1), written from its callers.
namespace Prism.Navigation
{
    using System.Collections.Generic;
    using Xamarin.Forms;

    /// <summary>
    /// Helpers over <see cref="INavigationService"/>.
    /// </summary>
    public static class INavigationServiceExtensions
    {
        /// <summary>
        /// Gets the path of page names from the main page to the service's page, e.g. <c>/RootPage/HomePage</c>.
        /// </summary>
        public static string GetNavigationUriPath(this INavigationService navigationService)
        {
            var page = (navigationService as IPageAware)?.Page ?? PageNavigationService.GetVisiblePage(Application.Current?.MainPage);
            var names = new List<string>();
            if (page?.Parent is NavigationPage navigationPage)
            {
                names.Add(PageNavigationRegistry.GetPageName(navigationPage.GetType()));
                foreach (var stackPage in navigationPage.Navigation.NavigationStack)
                {
                    names.Add(PageNavigationRegistry.GetPageName(stackPage.GetType()));
                    if (stackPage == page)
                    {
                        break;
                    }
                }
            }
            else if (page != null)
            {
                names.Add(PageNavigationRegistry.GetPageName(page.GetType()));
            }

            return "/" + string.Join("/", names);
        }
    }
}
