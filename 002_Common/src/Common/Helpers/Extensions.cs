using System;
using System.Drawing;

namespace Common.Helpers
{
    /// <summary>
    /// Extension forms of the Is and DateHelper checks, for stored positions, sizes and times.
    /// </summary>
    public static class Extensions
    {
        public static bool Valid(this Point p)
        { return Is.Valid(p); }

        public static bool Valid(this Size s)
        { return Is.Valid(s); }

        public static bool Valid(this int i)
        { return Is.Valid(i); }

        public static string FormatTime(this DateTime time)
        { return DateHelper.FormatTime(time); }
    }
}
