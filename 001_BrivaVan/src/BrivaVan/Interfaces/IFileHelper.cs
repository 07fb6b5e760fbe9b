/*
 * Declares one call that maps a file name to a local file path.
 */
namespace BrivaVan.Interfaces
{
    public interface IFileHelper
    {
        string GetLocalFilePath(string filename);
    }
}
