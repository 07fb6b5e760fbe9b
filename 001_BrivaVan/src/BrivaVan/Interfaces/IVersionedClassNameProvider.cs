/*
 * Returns a class name string from a page name, a namespace and a backend version.
 */
namespace BrivaVan.Interfaces
{
    public interface IVersionedClassNameProvider
    {
        string GetVersionedClassName(string pageName, string nameSpace, string backendVersion);
    }
}
