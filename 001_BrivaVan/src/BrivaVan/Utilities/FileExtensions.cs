using System;
using System.IO;
using System.Threading.Tasks;
using BrivaVan.Settings;
using SkiaSharp;

namespace BrivaVan.Utilities
{
    /// <summary>
    /// Work on the photo folders under the app's local storage, and the scale that fits a picture
    /// to the screen.
    /// </summary>
    public static class FileExtensions
    {
        /// <summary>
        /// Deletes the files of the local folder whose names contain the part, e.g. photos still
        /// named "temp_" that were never saved.
        /// </summary>
        public static Task DeleteFilesContaining(string folderName, string namePart)
        {
            return Task.Run(() =>
            {
                foreach (var file in GetFiles(folderName))
                {
                    if (Path.GetFileName(file).Contains(namePart))
                    {
                        File.Delete(file);
                    }
                }
            });
        }

        /// <summary>
        /// Drops the "temp_" prefix from the files of the local folder once their record is saved,
        /// so that they match the file names stored with it.
        /// </summary>
        public static Task RenameTempFiles(string folderName)
        {
            return Task.Run(() =>
            {
                foreach (var file in GetFiles(folderName))
                {
                    var name = Path.GetFileName(file);
                    if (name.StartsWith(Constants.TEMP_FILENAME_PREFIX_))
                    {
                        var newPath = Path.Combine(Path.GetDirectoryName(file), name.Substring(Constants.TEMP_FILENAME_PREFIX_.Length));
                        File.Delete(newPath);
                        File.Move(file, newPath);
                    }
                }
            });
        }

        private static string[] GetFiles(string folderName)
        {
            var folder = Path.Combine(PCLStorage.FileSystem.Current.LocalStorage.Path, folderName);
            return Directory.Exists(folder) ? Directory.GetFiles(folder) : new string[0];
        }

        /// <summary>
        /// The scale that shrinks a picture larger than the area until it fits inside it, e.g.
        /// 2000 by 1000 in 1000 by 1000 gives 0.5.
        /// </summary>
        public static double GetLowerScaleFactorOfImageToScreen(SKBitmap image, double width, double height) => FitScale(image, width, height);

        /// <summary>
        /// The scale that enlarges a picture smaller than the area until one side meets the area,
        /// e.g. 250 by 100 in 1000 by 1000 gives 4.
        /// </summary>
        public static double GetUpperScaleFactorOfImageToScreen(SKBitmap image, double width, double height) => FitScale(image, width, height);

        /// <summary>
        /// The largest scale at which the picture still fits both the width and the height.
        /// </summary>
        private static double FitScale(SKBitmap image, double width, double height)
        {
            return Math.Min(width / image.Width, height / image.Height);
        }
    }
}
