// Stand-in for PCLStorage (a folder over System.IO).
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace PCLStorage
{
    public class FileSystemFolder : IFolder
    {
        public FileSystemFolder(string path)
        {
            Path = path;
        }

        public string Path { get; }

        /// <summary>
        /// The files directly in this folder; none when the folder does not exist yet.
        /// </summary>
        public Task<IList<IFile>> GetFilesAsync()
        {
            IList<IFile> files = Directory.Exists(Path)
                ? Directory.GetFiles(Path).Select(f => (IFile)new FileSystemFile(f)).ToList()
                : new List<IFile>();
            return Task.FromResult(files);
        }

        public Task<IFolder> CreateFolderAsync(string desiredName, CreationCollisionOption option)
        {
            var path = System.IO.Path.Combine(Path, desiredName);
            if (option == CreationCollisionOption.ReplaceExisting && Directory.Exists(path))
            {
                Directory.Delete(path, true);
            }
            Directory.CreateDirectory(path);
            return Task.FromResult<IFolder>(new FileSystemFolder(path));
        }

        public Task<IFile> CreateFileAsync(string desiredName, CreationCollisionOption option)
        {
            Directory.CreateDirectory(Path);
            var path = System.IO.Path.Combine(Path, desiredName);
            var mode = option == CreationCollisionOption.ReplaceExisting ? FileMode.Create : FileMode.OpenOrCreate;
            using (new FileStream(path, mode, System.IO.FileAccess.Write))
            {
            }
            return Task.FromResult<IFile>(new FileSystemFile(path));
        }

        /// <summary>
        /// Deletes this folder and everything in it, whichever folder it is, even LocalStorage;
        /// PCLStorage throws an IOException instead when asked to delete its root storage folder.
        /// </summary>
        public Task DeleteAsync()
        {
            Directory.Delete(Path, true);
            return Task.CompletedTask;
        }
    }
}
