// Stand-in for the Prism package (Prism.Forms 7.1), written from its callers.
namespace Prism.Navigation
{
    using Xamarin.Forms;

    /// <summary>
    /// A navigation service bound to the page it navigates from.
    /// </summary>
    public interface IPageAware
    {
        /// <summary>
        /// Gets or sets the page; null means the application's current page.
        /// </summary>
        Page Page { get; set; }
    }
}
