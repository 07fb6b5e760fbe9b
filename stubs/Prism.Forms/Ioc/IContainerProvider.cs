// Stand-in for the Prism package (Prism.Core 7.1), written from its callers.
namespace Prism.Ioc
{
    using System;

    /// <summary>
    /// The resolution side of the container.
    /// </summary>
    public interface IContainerProvider
    {
        /// <summary>
        /// Resolves the default registration of the type (or builds an unregistered class).
        /// </summary>
        object Resolve(Type type);

        /// <summary>
        /// Resolves the registration of the type under the name.
        /// </summary>
        object Resolve(Type type, string name);

        /// <summary>
        /// Resolves the type, handing the given instances to every dependency of their types,
        /// down the whole graph being built.
        /// </summary>
        object Resolve(Type type, params (Type Type, object Instance)[] parameters);
    }
}
