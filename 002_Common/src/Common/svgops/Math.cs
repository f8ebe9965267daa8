namespace Common.svgops {
    using System.Drawing;
    
    public static class Math {
        
        /// <summary>
        /// Moves the point by ZoomPoint, scales it, and places it around the canvas centre.
        /// </summary>
        public static PointF Scale(SVGraphic graphic, PointF point, float scale) {
            return new PointF((((point.X + graphic.ZoomPoint.X) * scale) + graphic.CanvasHalfWidth), (((point.Y + graphic.ZoomPoint.Y) * scale) + graphic.CanvasHalfHeight));
        }
    }
}
