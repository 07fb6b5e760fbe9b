/*
 * Wraps service lookup behind a generic Get whose class constraint limits T to reference types.
 */
namespace BrivaVan.Interfaces
{
    public interface IDependencyServiceWrapper
    {
        T Get<T>() where T : class;
    }
}
