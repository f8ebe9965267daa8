/*
 * Draws an SVGraphic onto a GDI+ Graphics at a given scale. Groups are walked depth-first, each
 * group's subgroups before its own elements, so a group's elements paint over its subgroups. Each
 * element gets a pen from its color and line width and is drawn by type: Line, Polyline, filled
 * Polygon or Text. Other element types draw nothing.
 */
namespace Common.svgops {
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Drawing.Text;
    using Common.svgops.Elements;
    
    public class Render {

        public static void ToGraphics(SVGraphic graphic, Graphics g, float scale) {
            g.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;
            g.SmoothingMode = SmoothingMode.HighQuality;
            for (int i = 0; (i < graphic.Groups.Count); i++) {
                RenderGroupToGraphics(graphic, graphic.Groups[i], g, scale);
            }        
        }

        /// <summary>
        /// Recursion depth equals the nesting depth of the group tree.
        /// </summary>
        private static void RenderGroupToGraphics(SVGraphic graphic, Group group, Graphics g, float scale) {
            for (int i = 0; i < group.SubGroups.Count; i++) {
                RenderGroupToGraphics(graphic, group.SubGroups[i], g, scale);
            }
            for (int i = 0; i < group.Elements.Count; i++) {
                RenderElementToGraphics(graphic, group.Elements[i], g, scale);
            }
        }

        private static void RenderElementToGraphics(SVGraphic graphic, Element element, Graphics g, float scale) {
            bool aab = false;
            using (var pen = new Pen(element.Color))
            {
                pen.Width = element.LineWidth;
                // Pen width above 1 also decides the text color further down.
                if (pen.Width > 1f)
                {
                    aab = true;
                }
                if (element is Line)
                {
                    var line = element as Line;
                    g.DrawLine(pen, line.ScaledA(scale), line.ScaledB(scale));
                }
                else if (element is Polyline)
                {
                    var polyline = element as Polyline;
                    // GDI+ DrawLines needs at least two points.
                    g.DrawLines(pen, polyline.ScaledPoints(scale));
                }
                else if (element is Polygon)
                {
                    // Polygons are filled in the stroke color with no outline, so the pen is
                    // unused here.
                    var polygon = element as Polygon;
                    using (var brush = new SolidBrush(element.Color))
                    {
                        g.FillPolygon(brush, polygon.ScaledPoints(scale));
                    }
                }
                else if (element is Text)
                {
                    var text = element as Text;
                    var font = new Font(FontFamily.GenericSansSerif, text.ScaleSize(scale));
                    var size = g.MeasureString(text.Value, font);
                    var xy = text.ScaleLocation(scale);
                    // Moves the text up by 65% of its measured height; a 20-unit-high string moves
                    // up 13 units.
                    xy.Y -= size.Height*0.65f;

                    Color ccx = text.Color;
                    // Text whose line width is 1 or less is drawn gray instead of its own color.
                    if (!aab)
                    {
                        ccx = Color.Gray;
                    }

                    using (var fontBrush = new SolidBrush(ccx))
                    {
                        g.DrawString(text.Value, font, fontBrush, xy);
                    }
                }
            }
        }
    }
}
