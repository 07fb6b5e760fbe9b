// Stand-in for Microcharts (Chart).
using System.Collections.Generic;
using System.Linq;
using SkiaSharp;

namespace Microcharts
{
    /// <summary>
    /// A chart of entries, drawn on a canvas.
    /// </summary>
    public abstract class Chart
    {
        public IEnumerable<Entry> Entries { get; set; } = Enumerable.Empty<Entry>();

        public SKColor BackgroundColor { get; set; } = SKColors.White;

        public float LabelTextSize { get; set; }

        /// <summary>
        /// The value of a full chart.
        /// </summary>
        public float MaxValue { get; set; }

        /// <summary>
        /// Clears to the background colour and draws the entries.
        /// </summary>
        public void Draw(SKCanvas canvas, int width, int height)
        {
            canvas.Clear(BackgroundColor);
            DrawContent(canvas, width, height);
        }

        protected abstract void DrawContent(SKCanvas canvas, int width, int height);
    }
}
