/*
 * Declares a dependency container: register a type mapping, optionally named, or a named type,
 * then resolve by type or by name.
 */
namespace BrivaVan.Interfaces
{
    public interface ICommonContainer
    {
        void Register<TFrom, TTo>() where TTo : TFrom;
        void Register<TFrom, TTo>(string name) where TTo : TFrom;
        void Register<T>(string name);
        T Resolve<T>();
        T Resolve<T>(string name);
    }
}
