/*
 * A closed point list read from an SVG polygon; ScaledPoints returns a new array with each point
 * mapped through svgops.Math.Scale, leaving Points as they were.
 */
namespace Common.svgops.Elements {
    using System.Collections.Generic;
    using System.Drawing;
    
    /// <summary>
    /// A closed shape, filled with the element colour.
    /// </summary>
    public class Polygon : Element {
        
        public List<PointF> Points { get; set; }
        
        public Polygon(SVGraphic graphic, List<PointF> points) : base(graphic) {
            this.Points = points;
        }
        
        internal PointF[] ScaledPoints(float scale) {
            return this.Points.ConvertAll(p => svgops.Math.Scale(this.Graphic, p, scale)).ToArray();
        }
    }
}
