// Stand-in for the Prism package (Prism.Core and Prism.Forms 7.1), written from its callers.
namespace Prism.Ioc
{
    using Prism.Mvvm;
    using Prism.Navigation;

    /// <summary>
    /// Generic forms of the registration methods, and the registration of pages for navigation.
    /// </summary>
    public static class IContainerRegistryExtensions
    {
        /// <summary>
        /// Registers <typeparamref name="TTo"/>, built anew each time, for <typeparamref name="TFrom"/>.
        /// </summary>
        public static IContainerRegistry Register<TFrom, TTo>(this IContainerRegistry registry) where TTo : TFrom
        {
            return registry.Register(typeof(TFrom), typeof(TTo));
        }

        /// <summary>
        /// Registers <typeparamref name="TTo"/> for <typeparamref name="TFrom"/> under the name.
        /// </summary>
        public static IContainerRegistry Register<TFrom, TTo>(this IContainerRegistry registry, string name) where TTo : TFrom
        {
            return registry.Register(typeof(TFrom), typeof(TTo), name);
        }

        /// <summary>
        /// Registers <typeparamref name="TTo"/> as the single instance of <typeparamref name="TFrom"/>.
        /// </summary>
        public static IContainerRegistry RegisterSingleton<TFrom, TTo>(this IContainerRegistry registry) where TTo : TFrom
        {
            return registry.RegisterSingleton(typeof(TFrom), typeof(TTo));
        }

        /// <summary>
        /// Registers the instance for <typeparamref name="T"/>.
        /// </summary>
        public static IContainerRegistry RegisterInstance<T>(this IContainerRegistry registry, T instance)
        {
            return registry.RegisterInstance(typeof(T), instance);
        }

        /// <summary>
        /// Makes the page reachable by navigation under the name (its class name by default).
        /// </summary>
        public static void RegisterForNavigation<TView>(this IContainerRegistry registry, string name = null)
        {
            name = string.IsNullOrEmpty(name) ? typeof(TView).Name : name;
            registry.Register(typeof(object), typeof(TView), name);
            PageNavigationRegistry.Register(name, typeof(TView));
        }

        /// <summary>
        /// Makes the page reachable by navigation and binds it to <typeparamref name="TViewModel"/>.
        /// </summary>
        public static void RegisterForNavigation<TView, TViewModel>(this IContainerRegistry registry, string name = null)
        {
            registry.RegisterForNavigation<TView>(name);
            ViewModelLocationProvider.Register(typeof(TView).ToString(), typeof(TViewModel));
        }
    }
}
