/*
 * Builds an in-memory vector drawing from an SVG-style XML document. The constructor parses only
 * when the document holds exactly one svg element. ParsFromRoot sets Bounds from the root's width
 * and height, then fills one Group for each top-level g element. ParseGroup recurses into nested
 * groups and turns line, polyline, polygon, text and rect children into elements that keep a
 * reference back to this graphic. Element coordinates are multiplied by scaleFactor as they are
 * read.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Drawing;
using Common.VectorUI.Elements;
using System.Globalization;

namespace Common.VectorUI {
  public class VectorGraphic {
    private Rectangle bounds;
    public Rectangle Bounds {
      get { return bounds; }
      set { bounds = value; }
    }

    private PointF zoomPoint;
    public PointF ZoomPoint {
      get { return zoomPoint; }
      set { zoomPoint = value; }
    }

    private int canvasHalfWidth;
    public int CanvasHalfWidth {
      get { return canvasHalfWidth; }
      set { canvasHalfWidth = value; }
    }

    private int canvasHalfHeight;
    public int CanvasHalfHeight {
      get { return canvasHalfHeight; }
      set { canvasHalfHeight = value; }
    }

    private List<Group> groups;
    public List<Group> Groups {
      // The list is created on first read, so a graphic whose document had no usable svg root
      // still returns an empty list, and so does one whose list was set to null.
      get {
        if(groups == null)
          groups = new List<Group>();
        return groups;
      }
      set { groups = value; }
    }

    public VectorGraphic(XmlDocument xmlData, float scaleFactor) {
      XmlNodeList svgs = xmlData.GetElementsByTagName("svg");
      // With zero or several svg elements nothing is parsed, and Bounds stays at its default empty
      // rectangle.
      if(svgs.Count == 1) {
        ParsFromRoot(svgs[0], scaleFactor);
      }
    }

    private void ParsFromRoot(XmlNode svgRoot, float scaleFactor) {
      // Unlike element coordinates, the bounds are not multiplied by scaleFactor.
      this.Bounds = new Rectangle(new Point(0, 0), new Size(
        Parse.ToPixelSize(svgRoot.Attributes["width"].Value),
        Parse.ToPixelSize(svgRoot.Attributes["height"].Value)
      ));
      for(int i = 0; i < svgRoot.ChildNodes.Count; i++) {
        XmlNode childNode = svgRoot.ChildNodes[i];
        // Only g children of the root are kept; shapes placed directly under svg are skipped.
        if(childNode.Name == "g") {
          // The attribute indexer yields null when id is absent, so every g element must carry an
          // id or reading Value throws.
          Group newGroup = new Group(Parse.CleanID(childNode.Attributes["id"].Value));
          ParseGroup(childNode, newGroup, scaleFactor);
          this.Groups.Add(newGroup);
        }
      }
    }

    private void ParseGroup(XmlNode groupNode, Group group, float scaleFactor) {
      XmlNodeList childNodes = groupNode.ChildNodes;
      for(int i = 0; i < childNodes.Count; i++) {
        XmlNode childNode = childNodes[i];
        // Each child name is tested by its own if; names that match none of them are ignored.
        if(childNode.Name == "g") {
          Group newGroup = new Group(Parse.CleanID(childNode.Attributes["id"].Value));
          ParseGroup(childNode, newGroup, scaleFactor);
          group.SubGroups.Add(newGroup);
        }
        if(childNode.Name == "line") {
          // Invariant culture makes "12.5" parse the same under any system locale; with x1="10"
          // and scaleFactor 2, x1 becomes 20.
          float x1 = Convert.ToSingle(childNode.Attributes["x1"].Value, System.Globalization.CultureInfo.InvariantCulture.NumberFormat) * scaleFactor;
          float x2 = Convert.ToSingle(childNode.Attributes["x2"].Value, System.Globalization.CultureInfo.InvariantCulture.NumberFormat) * scaleFactor;
          float y1 = Convert.ToSingle(childNode.Attributes["y1"].Value, System.Globalization.CultureInfo.InvariantCulture.NumberFormat) * scaleFactor;
          float y2 = Convert.ToSingle(childNode.Attributes["y2"].Value, System.Globalization.CultureInfo.InvariantCulture.NumberFormat) * scaleFactor;
          group.Elements.Add(new Line(this,
            new PointF(x1, y1), new PointF(x2, y2))
          );
        }
        if(childNode.Name == "polyline") {
          group.Elements.Add(new Polyline(this,
            Parse.Points(childNode.Attributes["points"].Value, scaleFactor)
          ));
        }
        if(childNode.Name == "polygon") {
          // A polygon without a fill attribute is drawn with Transparent as its color.
          System.Drawing.Color color = System.Drawing.Color.Transparent;
          if(((System.Xml.XmlElement)childNode).HasAttribute("fill")) {
            color = Parse.Color(childNode.Attributes["fill"].Value);
          }
          group.Elements.Add(new Polygon(this,
            Parse.Points(childNode.Attributes["points"].Value, scaleFactor), color)
          );
        }
        // Text needs both transform and font-size attributes; the font size is scaled just like
        // the coordinates.
        if(childNode.Name == "text") {
          group.Elements.Add(new Text(this,
            childNode.InnerText,
            Parse.Matrix(childNode.Attributes["transform"].Value, scaleFactor),
            Convert.ToSingle(childNode.Attributes["font-size"].Value, System.Globalization.CultureInfo.InvariantCulture.NumberFormat) * scaleFactor
          ));
        }
        if(childNode.Name == "rect") {
          group.Elements.Add(new Rect(this,
            Parse.Rect(childNode, scaleFactor)
          ));
        }
      }
    }
  }
}
