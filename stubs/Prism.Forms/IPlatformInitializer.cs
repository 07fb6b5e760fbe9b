// Stand-in for the Prism package (Prism.Forms 7.1), written from its callers.
namespace Prism
{
    using Prism.Ioc;

    /// <summary>
    /// Lets the platform project add its own registrations before the application's.
    /// </summary>
    public interface IPlatformInitializer
    {
        /// <summary>
        /// Registers the platform's types.
        /// </summary>
        void RegisterTypes(IContainerRegistry containerRegistry);
    }
}
