/*
 * A straight line between two points in drawing coordinates, tied to a VectorGraphic; ScaledA and
 * ScaledB map each end to canvas pixels through Math.Scale, using the graphic's zoom point and
 * canvas centre.
 */
using System.Drawing;

namespace Common.VectorUI.Elements
{
    public class Line : Element
    {
        PointF a;
        public PointF A {
            get { return a; }
            set { a = value; }
        }

        PointF b;
        public PointF B {
            get { return b; }
            set { b = value; }
        }

        public Line (VectorGraphic graphic, PointF a, PointF b) : base (graphic)
        {
            this.A = a;
            this.B = b;
        }

        internal PointF ScaledA (float scale)
        {
            return Math.Scale(Graphic, A, scale);
        }

        internal PointF ScaledB (float scale)
        {
            return Math.Scale(Graphic, B, scale);
        }
    }
}
