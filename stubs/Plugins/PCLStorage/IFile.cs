// Stand-in for PCLStorage (IFile).
using System.IO;
using System.Threading.Tasks;

namespace PCLStorage
{
    /// <summary>
    /// A file on the device.
    /// </summary>
    public interface IFile
    {
        string Name { get; }

        string Path { get; }

        Task DeleteAsync();

        Task<Stream> OpenAsync(FileAccess fileAccess);
    }
}
