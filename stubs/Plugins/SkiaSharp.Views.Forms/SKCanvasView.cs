// Stand-in for SkiaSharp.Views.Forms (SKCanvasView), painting on a raster surface of the served SkiaSharp.
using System;
using Xamarin.Forms;

namespace SkiaSharp.Views.Forms
{
    /// <summary>
    /// A view drawn by its PaintSurface handlers. InvalidateSurface paints at once on a raster
    /// surface of the view's size (its requested size before layout); as on Android, the surface
    /// keeps what was drawn on it until its size changes.
    /// </summary>
    public class SKCanvasView : View
    {
        private SKSurface _surface;
        private SKImageInfo _info;

        public static readonly BindableProperty EnableTouchEventsProperty =
            BindableProperty.Create(nameof(EnableTouchEvents), typeof(bool), typeof(SKCanvasView), false);

        public event EventHandler<SKPaintSurfaceEventArgs> PaintSurface;

        public event EventHandler<SKTouchEventArgs> Touch;

        public bool EnableTouchEvents
        {
            get => (bool)GetValue(EnableTouchEventsProperty);
            set => SetValue(EnableTouchEventsProperty, value);
        }

        public void InvalidateSurface()
        {
            var width = (int)(Width > 0 ? Width : WidthRequest);
            var height = (int)(Height > 0 ? Height : HeightRequest);
            if (width <= 0 || height <= 0)
            {
                return;
            }
            if (_surface == null || _info.Width != width || _info.Height != height)
            {
                _surface?.Dispose();
                _info = new SKImageInfo(width, height);
                _surface = SKSurface.Create(_info);
            }
            OnPaintSurface(new SKPaintSurfaceEventArgs(_surface, _info));
        }

        /// <summary>
        /// Delivers a touch, as the screen does, when touch events are enabled.
        /// </summary>
        public void SendTouch(SKTouchEventArgs e)
        {
            if (EnableTouchEvents)
            {
                OnTouch(e);
            }
        }

        protected virtual void OnPaintSurface(SKPaintSurfaceEventArgs e) => PaintSurface?.Invoke(this, e);

        protected virtual void OnTouch(SKTouchEventArgs e) => Touch?.Invoke(this, e);
    }
}
