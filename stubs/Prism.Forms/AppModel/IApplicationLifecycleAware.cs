// Stand-in for the Prism package (Prism.Forms 7.1), written from its callers.
namespace Prism.AppModel
{
    /// <summary>
    /// Told when the application sleeps and resumes (called on the visible page and its view model).
    /// </summary>
    public interface IApplicationLifecycleAware
    {
        /// <summary>
        /// Called when the application resumes.
        /// </summary>
        void OnResume();

        /// <summary>
        /// Called when the application goes to sleep.
        /// </summary>
        void OnSleep();
    }
}
