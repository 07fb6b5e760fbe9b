using BrivaVan.Interfaces;
using Unity;

namespace BrivaVan.Wrapper
{
    /// <summary>
    /// ICommonContainer over the app's Unity container, so that shared code registers and
    /// resolves classes by name: the forms schema registry keys them by schema version and field
    /// type. Resolving a name that was never registered throws Unity's ResolutionFailedException.
    /// </summary>
    public class CommonContainer : ICommonContainer
    {
        private readonly IUnityContainer _container;

        public CommonContainer(IUnityContainer container)
        {
            _container = container;
        }

        public void Register<TFrom, TTo>() where TTo : TFrom
        {
            _container.RegisterType<TFrom, TTo>();
        }

        public void Register<TFrom, TTo>(string name) where TTo : TFrom
        {
            _container.RegisterType<TFrom, TTo>(name);
        }

        public void Register<T>(string name)
        {
            _container.RegisterType<T>(name);
        }

        public T Resolve<T>()
        {
            return _container.Resolve<T>();
        }

        public T Resolve<T>(string name)
        {
            return _container.Resolve<T>(name);
        }
    }
}
