/*
 * Base of the svgops drawables: each element keeps the SVGraphic it was given at construction,
 * which subclasses pass to svgops.Math.Scale for the zoom point and canvas centre, and it also
 * holds a settable colour and line width.
 */
namespace Common.svgops.Elements {
    using System.Drawing;
    
    /// <summary>
    /// Base drawable: a colour (black at first) and a line width.
    /// </summary>
    public class Element {
        
        private Color color = Color.Black;
        
        private int lineWidth = 1;
        
        /// <summary>
        /// The graphic has no setter, so it stays the one passed to the constructor.
        /// </summary>
        private SVGraphic graphic;
        
        public Color Color {
            get {
                return this.color;
            }
            set {
                this.color = value;
            }
        }
        
        public int LineWidth {
            get {
                return this.lineWidth;
            }
            set {
                this.lineWidth = value;
            }
        }
        
        public SVGraphic Graphic {
            get {
                return this.graphic;
            }
        }
        
        public Element(SVGraphic graphic) {
            this.graphic = graphic;
        }
    }
}
