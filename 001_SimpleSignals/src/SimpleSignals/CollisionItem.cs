/*
 * Plain value struct that bundles a point, a consist and a track, with no behaviour of its own.
 */
namespace SimpleSignals
{
    public struct CollisionItem
    {
        public System.Drawing.PointF p;
        public Vehicles.Consist consist;
        public Track track;
    }
}
