/*
 * Converts between files, byte arrays, base64 strings and SkiaSharp bitmaps. The file reads are
 * async, the base64 and bitmap conversions are synchronous, and IsBase64 also takes a logging
 * service.
 */
using System.Threading.Tasks;
using System.IO;
namespace BrivaVan.Interfaces
{
    public interface IFileConverter
    {
        Task<byte[]> FileToByteArrayAsync(string filePath);
        Task<Stream> FileToStreamAsync(string filePath);
        byte[] Base64StringToBytes(string base64Image);
        string BytesToBase64String(byte[] imageBytes);
        SkiaSharp.SKBitmap ConvertString64ToSKBitmap(string base64String);
        bool IsBase64(string base64String, ILoggingService loggingService);
        SkiaSharp.SKBitmap ConvertBytesToSKBitmap(byte[] imageBytes);
    }
}
