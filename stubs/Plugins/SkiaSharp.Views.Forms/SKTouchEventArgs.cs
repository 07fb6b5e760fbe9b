// Stand-in for SkiaSharp.Views.Forms (SKTouchEventArgs).
using System;

namespace SkiaSharp.Views.Forms
{
    /// <summary>
    /// A touch on a canvas view, at a point in canvas pixels.
    /// </summary>
    public class SKTouchEventArgs : EventArgs
    {
        public SKTouchEventArgs(long id, SKTouchAction actionType, SKPoint location)
        {
            Id = id;
            ActionType = actionType;
            Location = location;
        }

        /// <summary>
        /// The finger (or pointer) the touch belongs to.
        /// </summary>
        public long Id { get; }

        public SKTouchAction ActionType { get; }

        public SKPoint Location { get; }

        /// <summary>
        /// Set by a handler that wants the following touches of this gesture.
        /// </summary>
        public bool Handled { get; set; }
    }
}
