/*
 * Converts between files, byte arrays, base64 strings and SkiaSharp bitmaps. Files are located by
 * path through PCLStorage's FileSystem.Current. The base64 helpers wrap Convert, and IsBase64
 * checks a string before any decoding.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using PCLStorage;
using SkiaSharp;
using BrivaVan.Interfaces;

namespace BrivaVan.Utilities
{
    public class FileConverter : IFileConverter
    {
        /// <summary>
        /// Reads the whole file into memory by copying it into a MemoryStream and returning its
        /// contents; the file stream is closed before the method returns.
        /// </summary>
        public async Task<byte[]> FileToByteArrayAsync(string filePath)
        {
            var file = await FileSystem.Current.GetFileFromPathAsync(filePath);
            byte[] imageByteArray = null;
            using (Stream stream = await file.OpenAsync(PCLStorage.FileAccess.Read))
            {
                using (var memStream = new MemoryStream())
                {
                    await stream.CopyToAsync(memStream);
                    imageByteArray = memStream.ToArray();
                }
            }

            return imageByteArray;
        }

        /// <summary>
        /// The returned stream is left open for reading and writing, and the caller owns it and
        /// must dispose it.
        /// </summary>
        public async Task<Stream> FileToStreamAsync(string filePath)
        {
            var file = await FileSystem.Current.GetFileFromPathAsync(filePath);

            var stream = await file.OpenAsync(PCLStorage.FileAccess.ReadAndWrite);

            return stream;
        }

        public byte[] Base64StringToBytes(string base64String) => Convert.FromBase64String(base64String);

        public string BytesToBase64String(byte[] bytes) => Convert.ToBase64String(bytes);

        public bool IsBase64(string base64String, ILoggingService loggingService)
        {
            // The cheap checks run first: null or empty input, a length that is not a multiple of
            // four, or any space, tab or line break gives false without decoding. Example: "abc"
            // has length 3 and is rejected here.
            if (string.IsNullOrEmpty(base64String) || base64String.Length % 4 != 0
                || base64String.Contains(" ") || base64String.Contains("\t") || base64String.Contains("\r") || base64String.Contains("\n"))
            {
                return false;
            }

            // A string that passes the checks but still fails to decode is logged through the
            // given logging service and reported as false instead of thrown.
            try
            {
                Convert.FromBase64String(base64String);
                return true;
            }
            catch (Exception ex)
            {
                loggingService.Trace("Issue while converting from base 64 to bytes");
                loggingService.Trace("Exception " + ex.StackTrace);
            }

            return false;
        }

        /// <summary>
        /// SKBitmap.Decode returns null when the bytes are not a readable image.
        /// </summary>
        public SKBitmap ConvertBytesToSKBitmap(byte[] imageBytes)
        {
            SKBitmap bitmap;
            using (var memoryStream = new SKMemoryStream(imageBytes))
            {
                bitmap = SKBitmap.Decode(memoryStream);
            }

            return bitmap;
        }

        public SKBitmap ConvertString64ToSKBitmap(string base64Image)
        {
            // Null or empty input yields an empty bitmap instead of null, while malformed base64
            // makes Convert.FromBase64String throw.
            if (string.IsNullOrEmpty(base64Image))
            {
                return new SKBitmap();
            }

            SKBitmap bitmap;
            using (var memoryStream = new SKMemoryStream(Base64StringToBytes(base64Image)))
            {
                bitmap = SKBitmap.Decode(memoryStream);
            }

            return bitmap;
        }
    }
}
