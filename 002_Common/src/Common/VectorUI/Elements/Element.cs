/*
 * Base for vector shapes: holds the stroke Color (black unless set), the Fill (transparent unless
 * set) and the VectorGraphic the shape belongs to, which subclasses pass to scaling helpers when
 * producing drawable coordinates.
 */
namespace Common.VectorUI.Elements {
    using System.Drawing;

    public class Element {
        
        private Color color = Color.Black;

        private Color fill = Color.Transparent;

        private VectorGraphic graphic;

        public Color Color {
            get {
                return this.color;
            }
            set {
                this.color = value;
            }
        }

        public Color Fill {
            get {
                return this.fill;
            }
            set {
                this.fill = value;
            }
        }

        public VectorGraphic Graphic {
            get {
                return this.graphic;
            }
            set {
                this.graphic = value;
            }
        }

        /// <summary>
        /// The graphic is stored as given, with no check.
        /// </summary>
        public Element(VectorGraphic graphic) {
            this.Graphic = graphic;
        }
    }
}
