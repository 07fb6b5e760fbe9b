// Stand-in for the Prism package (Prism.Core 7.1), written from its callers.
namespace Prism.Events
{
    /// <summary>
    /// Prism's publish/subscribe hub. The code only imports the namespace, so no member is given.
    /// </summary>
    public interface IEventAggregator
    {
    }
}
