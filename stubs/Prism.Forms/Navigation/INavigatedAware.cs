// Stand-in for the Prism package (Prism.Forms 7.1), written from its callers.
namespace Prism.Navigation
{
    /// <summary>
    /// Told when navigation leaves or reaches the page (called on the page and on its view model).
    /// </summary>
    public interface INavigatedAware
    {
        /// <summary>
        /// Called after navigation left the page.
        /// </summary>
        void OnNavigatedFrom(INavigationParameters parameters);

        /// <summary>
        /// Called after navigation reached the page.
        /// </summary>
        void OnNavigatedTo(INavigationParameters parameters);
    }
}
