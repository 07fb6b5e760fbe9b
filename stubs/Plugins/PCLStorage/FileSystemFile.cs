// Stand-in for PCLStorage (a file over System.IO).
using System.IO;
using System.Threading.Tasks;

namespace PCLStorage
{
    public class FileSystemFile : IFile
    {
        public FileSystemFile(string path)
        {
            Path = path;
        }

        public string Name => System.IO.Path.GetFileName(Path);

        public string Path { get; }

        public Task DeleteAsync()
        {
            if (!File.Exists(Path))
            {
                throw new FileNotFoundException("The file does not exist.", Path);
            }
            File.Delete(Path);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Opens the existing file at its start.
        /// </summary>
        public Task<Stream> OpenAsync(FileAccess fileAccess)
        {
            var access = fileAccess == FileAccess.Read ? System.IO.FileAccess.Read : System.IO.FileAccess.ReadWrite;
            return Task.FromResult<Stream>(new FileStream(Path, FileMode.Open, access, FileShare.Read));
        }
    }
}
