// Stand-in for the Prism.Unity.Forms package (7.1), written from its callers.
namespace Prism.Unity
{
    using global::Unity;
    using Prism.Ioc;

    /// <summary>
    /// A Prism application whose container is a Unity container.
    /// </summary>
    public abstract class PrismApplication : PrismApplicationBase
    {
        /// <summary>
        /// Builds and fills the container, then calls OnInitialized.
        /// </summary>
        protected PrismApplication(IPlatformInitializer initializer = null)
            : base(initializer)
        {
        }

        /// <inheritdoc />
        protected override IContainerExtension CreateContainerExtension()
        {
            return new UnityContainerExtension(new UnityContainer());
        }
    }
}
