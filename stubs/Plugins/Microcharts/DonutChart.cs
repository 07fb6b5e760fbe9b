// Stand-in for Microcharts (DonutChart).
using System;
using System.Linq;
using SkiaSharp;

namespace Microcharts
{
    /// <summary>
    /// A ring with one slice per entry, its share of MaxValue (of the sum when MaxValue is not set).
    /// </summary>
    public class DonutChart : Chart
    {
        /// <summary>
        /// The hole's radius as a part of the ring's radius.
        /// </summary>
        public float HoleRadius { get; set; }

        protected override void DrawContent(SKCanvas canvas, int width, int height)
        {
            var entries = Entries?.ToList();
            if (entries == null || entries.Count == 0)
            {
                return;
            }
            var total = MaxValue > 0 ? MaxValue : entries.Sum(e => Math.Abs(e.Value));
            if (total <= 0)
            {
                return;
            }
            var radius = Math.Min(width, height) / 2f;
            var ring = new SKRect(width / 2f - radius, height / 2f - radius, width / 2f + radius, height / 2f + radius);
            var start = -90f;
            using (var paint = new SKPaint { Style = SKPaintStyle.Fill, IsAntialias = true })
            {
                foreach (var entry in entries)
                {
                    var sweep = 360f * Math.Abs(entry.Value) / total;
                    paint.Color = entry.Color;
                    canvas.DrawArc(ring, start, sweep, true, paint);
                    start += sweep;
                }
                paint.Color = BackgroundColor;
                paint.BlendMode = SKBlendMode.Src;
                canvas.DrawCircle(width / 2f, height / 2f, radius * HoleRadius, paint);
            }
        }
    }
}
