// Stand-in for the Prism package (Prism.Forms 7.1), written from its callers.
namespace Prism.Navigation
{
    /// <summary>
    /// Told when its page leaves the navigation stack for good.
    /// </summary>
    public interface IDestructible
    {
        /// <summary>
        /// Releases what the page or view model holds.
        /// </summary>
        void Destroy();
    }
}
