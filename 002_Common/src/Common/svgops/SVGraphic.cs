/*
 * Builds a tree of Group objects from an SVG document. The constructor finds the single svg
 * element and records its size as Bounds. ParseGroup then walks the tree recursively, turning g
 * elements into subgroups and line, polyline, polygon and text elements into elements scaled by
 * the factor. Only the top group's subgroups are kept as Groups. ZoomPoint and the canvas half
 * sizes are set from outside and read when each element is scaled.
 */
namespace Common.svgops {
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Globalization;
    using System.Xml;
    using Common.svgops.Elements;
    using Parse = Common.VectorUI.Parse;
    
    /// <summary>
    /// Groups of drawable elements read from an SVG document, every coordinate times one scale factor.
    /// </summary>
    public class SVGraphic {
        
        private List<Group> groups;
        
        public List<Group> Groups {
            get {
                // Created on first use, so Groups never returns null, even when no document was
                // read.
                if ((this.groups == null)) {
                    this.groups = new List<Group>();
                }
                return this.groups;
            }
        }
        
        public Rectangle Bounds { get; set; }
        
        public PointF ZoomPoint { get; set; }
        
        public int CanvasHalfWidth { get; set; }
        
        public int CanvasHalfHeight { get; set; }
        
        public SVGraphic(XmlDocument xmlData, float scaleFactor) {
            XmlNodeList svgs = xmlData.GetElementsByTagName("svg");
            // With zero svg elements, or more than one, nothing is read: Bounds stays empty and
            // Groups is an empty list.
            if ((svgs.Count == 1)) {
                XmlNode root = svgs[0];
                // Bounds holds the unscaled pixel size, e.g. "800px" gives 800, while element
                // coordinates are multiplied by scaleFactor.
                this.Bounds = new Rectangle(0, 0, Parse.ToPixelSize(root.Attributes["width"].Value), Parse.ToPixelSize(root.Attributes["height"].Value));
                Group top = new Group(null);
                this.ParseGroup(root, top, scaleFactor);
                this.groups = top.SubGroups;
            }
        }
        
        private void ParseGroup(XmlNode groupNode, Group group, float scaleFactor) {
            foreach (XmlNode node in groupNode.ChildNodes) {
                XmlElement child = node as XmlElement;
                if ((child == null)) {
                    continue;
                }
                switch (child.Name) {
                    case "g":
                        // Escaped id characters are decoded, e.g. TRACK_x5F_1 becomes TRACK_1, and
                        // a g element without an id passes an empty string.
                        Group newGroup = new Group(Parse.CleanID(child.GetAttribute("id")));
                        this.ParseGroup(child, newGroup, scaleFactor);
                        group.SubGroups.Add(newGroup);
                        break;
                    case "line":
                        group.Elements.Add(new Line(this, new PointF(Number(child, "x1") * scaleFactor, Number(child, "y1") * scaleFactor), new PointF(Number(child, "x2") * scaleFactor, Number(child, "y2") * scaleFactor)));
                        break;
                    case "polyline":
                        group.Elements.Add(new Polyline(this, Parse.Points(child.GetAttribute("points"), scaleFactor)));
                        break;
                    case "polygon":
                        Polygon polygon = new Polygon(this, Parse.Points(child.GetAttribute("points"), scaleFactor));
                        // Without a fill attribute the polygon keeps the Element default of black.
                        if (child.HasAttribute("fill")) {
                            polygon.Color = Parse.Color(child.GetAttribute("fill"));
                        }
                        group.Elements.Add(polygon);
                        break;
                    case "text":
                        // The text position comes only from the translation part of its matrix
                        // transform, and font-size is read as a plain number and scaled like the
                        // coordinates.
                        group.Elements.Add(new Text(this, child.InnerText, Parse.Matrix(child.GetAttribute("transform"), scaleFactor), Number(child, "font-size") * scaleFactor));
                        break;
                }
            }
        }
        
        private static float Number(XmlElement element, string name) {
            // A missing attribute gives an empty string, which Convert.ToSingle rejects with a
            // FormatException.
            return Convert.ToSingle(element.GetAttribute(name), CultureInfo.InvariantCulture.NumberFormat);
        }
    }
}
