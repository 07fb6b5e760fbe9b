// Stand-in for the Prism.Unity.Forms package (7.1), written from its callers.
namespace Prism.Unity
{
    using System;
    using System.Linq;
    using global::Unity;
    using global::Unity.Resolution;
    using Prism.Ioc;

    /// <summary>
    /// Prism's container over a Unity container. Unity builds unregistered classes itself and
    /// takes the constructor marked <c>[InjectionConstructor]</c>, else the longest it can fill.
    /// </summary>
    public class UnityContainerExtension : IContainerExtension
    {
        /// <summary>
        /// Wraps the Unity container.
        /// </summary>
        public UnityContainerExtension(IUnityContainer container)
        {
            Instance = container;
        }

        /// <summary>
        /// Gets the Unity container.
        /// </summary>
        public IUnityContainer Instance { get; }

        /// <inheritdoc />
        public IContainerRegistry RegisterInstance(Type type, object instance)
        {
            Instance.RegisterInstance(type, instance);
            return this;
        }

        /// <inheritdoc />
        public IContainerRegistry RegisterSingleton(Type from, Type to)
        {
            Instance.RegisterSingleton(from, to);
            return this;
        }

        /// <inheritdoc />
        public IContainerRegistry Register(Type from, Type to)
        {
            Instance.RegisterType(from, to);
            return this;
        }

        /// <inheritdoc />
        public IContainerRegistry Register(Type from, Type to, string name)
        {
            Instance.RegisterType(from, to, name);
            return this;
        }

        /// <inheritdoc />
        public object Resolve(Type type)
        {
            return Instance.Resolve(type);
        }

        /// <inheritdoc />
        public object Resolve(Type type, string name)
        {
            return Instance.Resolve(type, name);
        }

        /// <inheritdoc />
        public object Resolve(Type type, params (Type Type, object Instance)[] parameters)
        {
            var overrides = parameters.Select(p => (ResolverOverride)new DependencyOverride(p.Type, p.Instance)).ToArray();
            return Instance.Resolve(type, overrides);
        }
    }
}
