// Stand-in for CarouselView.FormsPlugin (ScrolledEventArgs).
using System;

namespace CarouselView.FormsPlugin.Abstractions
{
    /// <summary>
    /// The carousel is being scrolled in a direction.
    /// </summary>
    public class ScrolledEventArgs : EventArgs
    {
        public ScrollDirection Direction { get; set; }
    }
}
