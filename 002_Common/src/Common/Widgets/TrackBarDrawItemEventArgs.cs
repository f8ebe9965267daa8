using System;
using System.Drawing;

namespace Common.Widgets
{
    // Provides data for the TrackBar.DrawItem event.
    public class TrackBarDrawItemEventArgs : EventArgs
    {
        /// <summary>
        /// All three values are set once in the constructor and exposed read-only, so a handler
        /// cannot replace them.
        /// </summary>
        private Rectangle _bounds;
        private Graphics _graphics;
        private TrackBarItemState _state;

        // Returns the rectangle that represents the boundaries of the item drawn.
        public Rectangle Bounds {
            get { return _bounds; }
        }

        // Returns the Graphics object that draws the item. The Graphics object is automatically created using the device context of the TrackBar.
        public Graphics Graphics {
            get { return _graphics; }
        }

        // Gets the state of the item being drawn.
        public TrackBarItemState State {
            get { return _state; }
        }

        // Initializes a new instance of the TrackBarDrawItemEventArgs class.
        public TrackBarDrawItemEventArgs(Graphics graphics, Rectangle bounds, TrackBarItemState state)
        {
            _graphics = graphics;
            _bounds = bounds;
            _state = state;
        }
    }
}
