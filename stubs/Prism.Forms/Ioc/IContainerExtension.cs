// Stand-in for the Prism package (Prism.Core 7.1), written from its callers.
namespace Prism.Ioc
{
    /// <summary>
    /// A container that both registers and resolves; each container package supplies one.
    /// </summary>
    public interface IContainerExtension : IContainerRegistry, IContainerProvider
    {
    }
}
