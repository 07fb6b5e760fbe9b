// Stand-in for the Prism package (Prism.Forms 7.1), written from its callers.
namespace Prism.Navigation
{
    /// <summary>
    /// Told before a new page is shown (called on the page and on its view model).
    /// </summary>
    public interface INavigatingAware
    {
        /// <summary>
        /// Called before the new page is pushed or shown.
        /// </summary>
        void OnNavigatingTo(INavigationParameters parameters);
    }
}
