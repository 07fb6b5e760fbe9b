// Stand-in for PCLStorage (IFolder).
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PCLStorage
{
    /// <summary>
    /// A folder on the device.
    /// </summary>
    public interface IFolder
    {
        string Path { get; }

        Task<IList<IFile>> GetFilesAsync();

        Task<IFolder> CreateFolderAsync(string desiredName, CreationCollisionOption option);

        Task<IFile> CreateFileAsync(string desiredName, CreationCollisionOption option);

        Task DeleteAsync();
    }
}
