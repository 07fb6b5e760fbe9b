/*
 * Async contract that resizes image bytes to a float width and height.
 */
using System.Threading.Tasks;

namespace BrivaVan.Interfaces
{
    public interface IImageResizer
    {
        Task<byte[]> ResizeImage(byte[] imageData, float width, float height);
    }
}
