// Stand-in for the Prism package (Prism.Core 7.1), written from its callers.
namespace Prism.Ioc
{
    using System;

    /// <summary>
    /// The registration side of the container.
    /// </summary>
    public interface IContainerRegistry
    {
        /// <summary>
        /// Registers one instance returned for every resolution of the type.
        /// </summary>
        IContainerRegistry RegisterInstance(Type type, object instance);

        /// <summary>
        /// Registers a mapping whose first built instance is kept and reused.
        /// </summary>
        IContainerRegistry RegisterSingleton(Type from, Type to);

        /// <summary>
        /// Registers a mapping built anew at every resolution.
        /// </summary>
        IContainerRegistry Register(Type from, Type to);

        /// <summary>
        /// Registers a named mapping built anew at every resolution.
        /// </summary>
        IContainerRegistry Register(Type from, Type to, string name);
    }
}
