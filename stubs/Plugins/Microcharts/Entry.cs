// Stand-in for Microcharts (Entry).
namespace Microcharts
{
    /// <summary>
    /// One value of a chart and its colour.
    /// </summary>
    public class Entry
    {
        public Entry(float value)
        {
            Value = value;
        }

        public float Value { get; }

        public SkiaSharp.SKColor Color { get; set; }
    }
}
