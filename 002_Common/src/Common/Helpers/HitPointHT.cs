using System;
using System.Collections.Generic;
using System.Drawing;

namespace Common.Helpers
{
    /// <summary>
    /// Hash table implementation for hit point rectangles
    /// and display point structures.
    /// </summary>
    public class HitPointHT
    {
        /// <summary>
        /// rects and objs are kept as mirror maps, so each rectangle and each object appears at
        /// most once.
        /// </summary>
        private Dictionary<Rectangle, Object> rects;
        private Dictionary<Object, Rectangle> objs;
        /// <summary>
        /// occluded is created here, but no shown member reads or writes it.
        /// </summary>
        private Dictionary<Rectangle, Bitmap> occluded;

        /// <summary>
        /// Create
        /// </summary>
        public HitPointHT()
        {
            this.rects = new Dictionary<Rectangle, object>();
            this.objs = new Dictionary<object, Rectangle>();
            this.occluded = new Dictionary<Rectangle, Bitmap>();
        }

        /// <summary>
        /// Add an object with an associated drawing rectangle.
        /// </summary>
        /// <returns>True if object failed to add and is considered a redraw.</returns>
        public bool Add(Rectangle rectangle, Object obj)
        {
            bool redraw = false;

            // If the rectangle is legitimate.
            if (!(rectangle.Left < 0) && !(rectangle.Right < 0))
            {
                // If it doesn't exist in table.
                if (!this.rects.ContainsKey(rectangle) && !this.objs.ContainsKey(obj))
                {

                    // Add to dictionaries.
                    this.rects.Add(rectangle, obj);
                    this.objs.Add(obj, rectangle);
                }
                else
                {
                    // Needed to tell about objs already in the table.
                    redraw = true;
                }
            }

            return redraw;
        }

        /// <summary>
        /// Returns true if point is within one of the rectangles in the table.
        /// </summary>
        public Boolean IsHitPoint(Point point)
        {
            foreach (KeyValuePair<Rectangle, Object> kvp in this.rects)
            {
                Rectangle r = kvp.Key;

                // Both edges are inclusive: a 10-wide rectangle at X=0 matches X from 0 through
                // 10, which is one pixel more than Rectangle.Contains accepts.
                if ((point.X <= (r.X + r.Width) && point.X >= r.X) && (point.Y <= r.Y + r.Height && point.Y >= r.Y))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The object for which the rectangle is hit.
        /// </summary>
        public Object ObjectAt(Point point)
        {
            Object obj = null;

            // If rectangles overlap, the object returned depends on dictionary enumeration order,
            // not on the drawing order.
            foreach (KeyValuePair<Rectangle, Object> kvp in this.rects)
            {
                Rectangle r = kvp.Key;

                if (Within(r, point))
                {
                    obj = kvp.Value;
                    break;
                }
            }

            return obj;
        }

        /// <summary>
        /// Simple rectangle check.
        /// </summary>
        public static Boolean Within(Rectangle rectangle, Point point)
        {
            return ((point.X <= (rectangle.X + rectangle.Width) && point.X >= rectangle.X) && (point.Y <= rectangle.Y + rectangle.Height && point.Y >= rectangle.Y));
        }

        /// <summary>
        /// Return the rectangle of an actual object.
        /// </summary>
        public Rectangle ObjectRect(Object obj)
        {
            if (this.objs.ContainsKey(obj))
            {
                return this.objs[obj];
            }

            // An unknown object gives Rectangle.Empty rather than throwing.
            return Rectangle.Empty;
        }
    }
}
