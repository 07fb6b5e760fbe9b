// Stand-in for the Prism package (Prism.Forms 7.1), written from its callers.
namespace Prism.Navigation
{
    using System;
    using System.Threading.Tasks;

    /// <summary>
    /// Navigates between pages registered by name. A view model gets one bound to its page.
    /// </summary>
    public interface INavigationService
    {
        /// <summary>
        /// Pops the page and returns to the one below it.
        /// </summary>
        Task<INavigationResult> GoBackAsync();

        /// <summary>
        /// Pops the page and returns to the one below it, handing it the parameters.
        /// </summary>
        Task<INavigationResult> GoBackAsync(INavigationParameters parameters);

        /// <summary>
        /// Navigates to a page name or a path of names; <c>app:///A/B</c> rebuilds the whole stack.
        /// </summary>
        Task<INavigationResult> NavigateAsync(Uri uri);

        /// <summary>
        /// Navigates to the URI, handing the parameters to the pages.
        /// </summary>
        Task<INavigationResult> NavigateAsync(Uri uri, INavigationParameters parameters);

        /// <summary>
        /// Navigates to a page name or a path of names; <c>app:///A/B</c> rebuilds the whole stack.
        /// </summary>
        Task<INavigationResult> NavigateAsync(string name);

        /// <summary>
        /// Navigates to the name or path, handing the parameters to the pages.
        /// </summary>
        Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters);
    }
}
