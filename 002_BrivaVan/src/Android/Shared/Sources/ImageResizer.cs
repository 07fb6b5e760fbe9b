/*
 * Decodes an image from bytes, scales it so its longer side matches the matching requested bound
 * while keeping the aspect ratio, and returns it re-encoded as PNG. The work runs synchronously
 * and the result comes back as an already completed task.
 */
using System.IO;
using System.Threading.Tasks;
using Android.Graphics;
using BrivaVan.Interfaces;

namespace Android.Shared.Sources
{
    public class ImageResizer : IImageResizer
    {
        public Task<byte[]> ResizeImage(byte[] imageData, float width, float height)
        {
            var options = new BitmapFactory.Options()
            {
                InPurgeable = true
            };

            var originalImage = BitmapFactory.DecodeByteArray(imageData, 0, imageData.Length, options);

            float newHeight = 0;
            float newWidth = 0;

            var originalHeight = originalImage.Height;
            var originalWidth = originalImage.Width;

            // E.g. 3000x2000 with width 600 gives ratio 5 and 600x400; 2000x3000 uses the height
            // bound instead, and square images take the width branch.
            if (originalHeight > originalWidth)
            {
                newHeight = height;
                float ratio = originalHeight / height;
                newWidth = originalWidth / ratio;
            }
            else
            {
                newWidth = width;
                float ratio = originalWidth / width;
                newHeight = originalHeight / ratio;
            }

            // Fractional sizes are truncated by the int casts.
            var resizedImage = Bitmap.CreateScaledBitmap(originalImage, (int)newWidth, (int)newHeight, true);

            // The original is recycled when the scaled copy is a separate bitmap, which frees its
            // native pixel memory.
            if (resizedImage != originalImage)
                originalImage.Recycle();

            using (var ms = new MemoryStream())
            {
                // PNG is lossless, so the quality value has no effect; the bitmap is recycled only
                // after Compress has read its pixels.
                resizedImage.Compress(Bitmap.CompressFormat.Png, 100, ms);

                resizedImage.Recycle();

                return Task.FromResult(ms.ToArray());
            }
        }
    }
}
