// Stand-in for SkiaSharp.Views.Forms (SKTouchAction).
namespace SkiaSharp.Views.Forms
{
    public enum SKTouchAction
    {
        Entered,
        Pressed,
        Moved,
        Released,
        Cancelled,
        Exited
    }
}
