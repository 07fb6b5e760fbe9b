// Stand-in for PCLStorage (IFileSystem).
using System.Threading.Tasks;

namespace PCLStorage
{
    public interface IFileSystem
    {
        /// <summary>
        /// The app's own storage folder.
        /// </summary>
        IFolder LocalStorage { get; }

        /// <summary>
        /// The file at the path, or null when there is none.
        /// </summary>
        Task<IFile> GetFileFromPathAsync(string path);
    }
}
