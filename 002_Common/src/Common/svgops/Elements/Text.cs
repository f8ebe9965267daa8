/*
 * Text element of an SVG graphic that holds a string, a position and a font size. Its internal
 * helpers return the size and position adjusted by a scale factor, leaving the stored values
 * unchanged.
 */
using System;
using System.Drawing;

namespace Common.svgops.Elements
{
    public class Text : Element
    {
        private String value;
        private PointF location;
        private Single size;

        public String Value
        {
            get
            {
                return this.value;
            }
            set
            {
                this.value = value;
            }
        }

        public PointF Location
        {
            get
            {
                return this.location;
            }
            set
            {
                this.location = value;
            }
        }

        public Single Size
        {
            get
            {
                return this.size;
            }
            set
            {
                this.size = value;
            }
        }

        public Text(SVGraphic graphic, String value, PointF location, Single size)
            : base(graphic)
        {
            this.Value = value;
            this.Location = location;
            this.Size = size;
        }

        internal float ScaleSize(float scale)
        {
            // The scaled size is floored at 1; for example, size 10 at scale 0.05 gives 0.5, which
            // is returned as 1.
            return System.Math.Max(1.0f, Size * scale);
        }

        internal PointF ScaleLocation(float scale)
        {
            // Position scaling is delegated to the svgops Math helper, passing the owning graphic.
            return svgops.Math.Scale(Graphic, this.Location, scale);
        }
    }
}
