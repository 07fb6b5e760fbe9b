// Stand-in for the Prism package (Prism.Core 7.1), written from its callers.
namespace Prism.Ioc
{
    /// <summary>
    /// Generic forms of the resolution methods.
    /// </summary>
    public static class IContainerProviderExtensions
    {
        /// <summary>
        /// Resolves the default registration of <typeparamref name="T"/>.
        /// </summary>
        public static T Resolve<T>(this IContainerProvider provider)
        {
            return (T)provider.Resolve(typeof(T));
        }

        /// <summary>
        /// Resolves the registration of <typeparamref name="T"/> under the name.
        /// </summary>
        public static T Resolve<T>(this IContainerProvider provider, string name)
        {
            return (T)provider.Resolve(typeof(T), name);
        }
    }
}
