/*
 * An axis-aligned rectangle in drawing coordinates; Scaled maps its top-left corner through
 * Math.Scale but multiplies width and height by the scale alone, because a size takes no offset.
 */
using System.Drawing;

namespace Common.VectorUI.Elements
{
    public class Rect : Element
    {
        RectangleF bounds;
        public RectangleF Bounds {
            get { return bounds; }
            set { bounds = value; }
        }

        public Rect (VectorGraphic graphic, RectangleF bounds) : base (graphic)
        {
            this.Bounds = bounds;
        }

        internal RectangleF Scaled (float scale)
        {
            PointF location = Math.Scale(Graphic, Bounds.Location, scale);
            return new RectangleF(location, new SizeF(Bounds.Width * scale, Bounds.Height * scale));
        }
    }
}
