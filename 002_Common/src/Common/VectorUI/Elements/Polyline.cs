/*
 * Open chain of points in a VectorGraphic; the list is kept by reference, so changes the caller
 * makes to it appear at the next drawing.
 */
namespace Common.VectorUI.Elements {
    using System.Collections.Generic;
    using System.Drawing;

    public class Polyline : Element {

        private List<PointF> points;

        public List<PointF> Points {
            get {
                return this.points;
            }
            set {
                this.points = value;
            }
        }

        public Polyline(VectorGraphic graphic, List<PointF> points) : base(graphic) {
            this.Points = points;
        }

        public override string ToString() {
            return "Polyline";
        }

        /// <summary>
        /// Maps each point through Math.Scale with the owning graphic into a new array in the same
        /// order, leaving Points unchanged; an empty list gives an empty array.
        /// </summary>
        internal PointF[] ScaledPoints(float scale) {
            PointF[] shifted = new PointF[this.Points.Count];
            for (int i = 0; (i < this.Points.Count); i++) {
                shifted[i] = Math.Scale(this.Graphic, this.Points[i], scale);
            }
            return shifted;
        }
    }
}
