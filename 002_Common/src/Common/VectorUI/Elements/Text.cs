/*
 * A text label with a drawing position and a font size; ScaleLocation maps the position through
 * Math.Scale, and ScaleSize multiplies the size by the zoom scale.
 */
using System.Drawing;

namespace Common.VectorUI.Elements
{
    public class Text : Element
    {
        string value;
        public string Value {
            get { return value; }
            set { this.value = value; }
        }

        PointF location;
        public PointF Location {
            get { return location; }
            set { location = value; }
        }

        float size;
        public float Size {
            get { return size; }
            set { size = value; }
        }

        public Text (VectorGraphic graphic, string value, PointF location, float size) : base (graphic)
        {
            this.Value = value;
            this.Location = location;
            this.Size = size;
        }

        internal float ScaleSize (float scale)
        {
            // Clamped to at least 1 so the font size never reaches zero or below, e.g. size 8 at
            // scale 0.1 gives 1 instead of 0.8.
            return System.Math.Max(1.0f, Size * scale);
        }

        internal PointF ScaleLocation (float scale)
        {
            return Math.Scale(Graphic, Location, scale);
        }
    }
}
