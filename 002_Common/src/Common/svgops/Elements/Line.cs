/*
 * A straight segment whose two points are already multiplied by the SVG scale factor; ScaledA and
 * ScaledB place each end on the canvas using the owning graphic's zoom point and half sizes.
 */
namespace Common.svgops.Elements {
    using System.Drawing;
    
    public class Line : Element {
        
        public PointF A { get; set; }
        
        public PointF B { get; set; }
        
        public Line(SVGraphic graphic, PointF a, PointF b) : base(graphic) {
            this.A = a;
            this.B = b;
        }
        
        internal PointF ScaledA(float scale) {
            return svgops.Math.Scale(this.Graphic, this.A, scale);
        }
        
        internal PointF ScaledB(float scale) {
            return svgops.Math.Scale(this.Graphic, this.B, scale);
        }
    }
}
