// Stand-in for PCLStorage (a file system over System.IO).
using System.IO;
using System.Threading.Tasks;

namespace PCLStorage
{
    /// <summary>
    /// Real files under a local storage folder, which exists as an app's own folder does.
    /// </summary>
    public class DesktopFileSystem : IFileSystem
    {
        public DesktopFileSystem(string localStoragePath)
        {
            Directory.CreateDirectory(localStoragePath);
            LocalStorage = new FileSystemFolder(localStoragePath);
        }

        public IFolder LocalStorage { get; }

        public Task<IFile> GetFileFromPathAsync(string path)
        {
            return Task.FromResult<IFile>(File.Exists(path) ? new FileSystemFile(path) : null);
        }
    }
}
