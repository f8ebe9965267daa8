/*
 * Static checks where a Point or Size is invalid only when both of its parts are -1, so (-1, 5)
 * counts as valid, and an int is valid when non-negative.
 */
namespace Common.Helpers
{
	using System.Drawing;

	public class Is
	{
		public static bool Invalid(Point p)
		{ return p.X == -1 && p.Y == -1; }
		public static bool Invalid(Size s)
		{ return s.Width == -1 && s.Height == -1; }

		public static bool Valid(Point p)
		{ return !Invalid(p); }
		public static bool Valid(Size s)
		{ return !Invalid(s); }

		public static bool Valid(int i)
		{ return 0 <= i; }
	}
}
