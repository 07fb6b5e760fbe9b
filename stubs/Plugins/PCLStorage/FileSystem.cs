// Stand-in for PCLStorage (FileSystem.Current).
using System;

namespace PCLStorage
{
    /// <summary>
    /// Holds the file system in use; a platform may set its own (for instance one rooted in its
    /// data folder).
    /// </summary>
    public static class FileSystem
    {
        public static IFileSystem Current { get; set; } =
            new DesktopFileSystem(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create));
    }
}
