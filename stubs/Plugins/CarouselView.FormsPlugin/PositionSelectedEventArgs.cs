// Stand-in for CarouselView.FormsPlugin (PositionSelectedEventArgs).
using System;

namespace CarouselView.FormsPlugin.Abstractions
{
    /// <summary>
    /// The carousel settled on a new position.
    /// </summary>
    public class PositionSelectedEventArgs : EventArgs
    {
    }
}
