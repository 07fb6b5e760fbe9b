// Stand-in for SkiaSharp.Views.Forms (SKPaintSurfaceEventArgs).
using System;

namespace SkiaSharp.Views.Forms
{
    /// <summary>
    /// The surface to paint a canvas view on, and its size.
    /// </summary>
    public class SKPaintSurfaceEventArgs : EventArgs
    {
        public SKPaintSurfaceEventArgs(SKSurface surface, SKImageInfo info)
        {
            Surface = surface;
            Info = info;
        }

        public SKSurface Surface { get; }

        public SKImageInfo Info { get; }
    }
}
