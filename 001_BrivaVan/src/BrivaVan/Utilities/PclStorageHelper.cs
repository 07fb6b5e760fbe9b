using System.Threading.Tasks;
using PCLStorage;

namespace BrivaVan.Utilities
{
    public static class PclStorageHelper
    {
        /// <summary>
        /// Deletes the file at the full path; a missing file is left alone.
        /// </summary>
        public static async Task DeleteFileAsync(string path)
        {
            var file = await FileSystem.Current.GetFileFromPathAsync(path).ConfigureAwait(false);
            if (file != null)
            {
                await file.DeleteAsync().ConfigureAwait(false);
            }
        }
    }
}
