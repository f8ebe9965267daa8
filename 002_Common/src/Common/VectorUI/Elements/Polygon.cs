/*
 * Vector UI element that holds a polygon's vertex list and fill color; the renderer asks it for
 * vertices scaled by the drawing scale, fills the shape with Fill and then outlines it.
 */
using System;
using System.Drawing;
using Common.VectorUI;
using System.Collections.Generic;

namespace Common.VectorUI.Elements
{
    public class Polygon : Element
    {
        // ---------------------------------------------------------
        List<PointF> points;
        public List<PointF> Points {
            get { return points; }
            set { points = value; }
        }

        // ---------------------------------------------------------
        Color fill;
        public Color Fill {
            get { return fill; }
            set { fill = value; }
        }

        // ---------------------------------------------------------
        public Polygon (VectorGraphic graphic, List<PointF> Points, Color Fill) : base (graphic)
        {
            this.Points = Points;
            this.Fill = Fill;
        }

        // ---------------------------------------------------------
        public override String ToString ()
        {
            return "Polygon";
        }

        // ---------------------------------------------------------
        internal PointF[] ScaledPoints (float scale)
        {
            // Gives one output point per vertex in the same order, so the array can be passed
            // straight to the Graphics fill and outline calls.
            PointF[] ret = new PointF[this.Points.Count];

            for (int i=0; i < this.Points.Count; i++) {
                // Each vertex is converted through Math.Scale using the element's Graphic and the
                // given scale.
                ret[i] = Math.Scale(Graphic, this.Points[i], scale);
            }

            return ret;
        }
    }
}
