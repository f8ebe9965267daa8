using System.Drawing;

namespace Common.VectorUI
{
    public static class Math
    {
        // The drawing is moved by ZoomPoint, scaled, and placed around the canvas centre, so a
        // ZoomPoint of minus the canvas half size keeps the canvas centre fixed while zooming.
        public static PointF Scale(VectorGraphic graphic, PointF point, float scale)
        {
            return new PointF((point.X + graphic.ZoomPoint.X) * scale + graphic.CanvasHalfWidth,
                              (point.Y + graphic.ZoomPoint.Y) * scale + graphic.CanvasHalfHeight);
        }
    }
}
