/*
 * Draws a vector graphic onto a GDI+ surface. ToGraphics sets text and smoothing quality and then
 * walks each top-level group. RenderGroupToGraphics recurses into subgroups before drawing the
 * group's own elements. RenderElementToGraphics chooses the drawing calls by element type. All
 * coordinates and sizes pass through the elements' scaling methods with the same scale factor.
 */
using System;
using System.Drawing;
using Common.VectorUI.Elements;
using System.Drawing.Drawing2D;
using System.Drawing.Text;

namespace Common.VectorUI
{
    public class Render
    {
        // ---------------------------------------------------------
        public static void ToGraphics(VectorGraphic graphic, Graphics g, float scale)
        {
            g.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;
            g.SmoothingMode = SmoothingMode.HighQuality;

            for (int i = 0; i < graphic.Groups.Count; i++)
            {
                RenderGroupToGraphics(graphic, graphic.Groups[i], g, scale);
            }
        }

        // ---------------------------------------------------------
        private static void RenderGroupToGraphics(VectorGraphic graphic, Group group, Graphics g, float scale)
        {
            // Subgroups are drawn first, so a group's own elements paint on top of them.
            for (int i = 0; i < group.SubGroups.Count; i++)
            {
                RenderGroupToGraphics(graphic, group.SubGroups[i], g, scale);
            }

            for (int j = 0; j < group.Elements.Count; j++)
            {
                RenderElementToGraphics(graphic, group.Elements[j], g, scale);
            }
        }

        // ---------------------------------------------------------
        private static void RenderElementToGraphics(VectorGraphic graphic, Element element, Graphics g, float scale)
        {
            Boolean enabled = false;
            // One round-joined, 2-pixel pen in the element's color is shared by the line,
            // polyline, polygon and rectangle outlines, and it is disposed once the element is
            // finished.
            using (Pen pen = new Pen(element.Color))
            {
                pen.LineJoin    = LineJoin.Round;
                pen.StartCap    = LineCap.Round;
                pen.EndCap      = LineCap.Round;
                pen.Width       = 2;

                // The type tests run in this order, and an element that matches none of them draws
                // nothing.
                if (element is Line )
                {
                    Line line = element as Line;

                    g.DrawLine (pen, line.ScaledA (scale), line.ScaledB(scale));
                }
                else if (element is Polyline )
                {
                    Polyline polyline = element as Polyline;

                    g.DrawLines (pen, polyline.ScaledPoints (scale));
                }
                else if (element is Polygon )
                {
                    Polygon polyline        = element as Polygon;
                    // The points are scaled once and reused for both the fill and the outline.
                    PointF[] scaledPoints   = polyline.ScaledPoints(scale);
              
                    using (SolidBrush fillCol = new SolidBrush(element.Fill))
                    {
                        g.FillPolygon(fillCol, scaledPoints);
                    }

                    // The outline is drawn after the fill so the border stays visible over the
                    // filled area.
                    g.DrawPolygon(pen, scaledPoints);
                }
                else if ( element is Text)
                {
                    Text text = element as Text;

                    Font font       = new Font(FontFamily.GenericSansSerif, text.ScaleSize (scale));
                    SizeF textBounds= g.MeasureString (text.Value, font);
                    PointF location = text.ScaleLocation (scale);
                    // Moves the text up by 65% of its measured height; for example, a string 20
                    // pixels high is drawn 13 pixels above the scaled location.
                    location.Y      -= textBounds.Height * 0.65f;

                    Color color     = text.Color;
                    if (!enabled)
                        color       = Color.Gray;
                    using (SolidBrush brush  = new SolidBrush(color))
                    {
                        g.DrawString(text.Value, font, brush, location);
                    }
                }
                else if (element is Rect)
                {
                    RectangleF rect = (element as Rect).Scaled (scale);

                    // The fill is painted before DrawRectangle, so the pen border lies over the
                    // filled area.
                    using (SolidBrush fillCol = new SolidBrush(element.Fill))
                    {
                        g.FillRectangle(fillCol, rect);
                    }

                    g.DrawRectangle(pen, rect.X, rect.Y, rect.Width, rect.Height);
                }
            }
        }
    }
}
