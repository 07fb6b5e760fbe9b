// Stand-in for CarouselView.FormsPlugin (ScrollDirection).
namespace CarouselView.FormsPlugin.Abstractions
{
    public enum ScrollDirection
    {
        Left,
        Right,
        Up,
        Down
    }
}
