using System;

namespace Common.Helpers
{
	/// <summary>
	/// Local sunrise and sunset times for a date and place (decimal degrees, north and east positive; utcOffset in hours),
	/// by the usual almanac approximation (zenith 90°50'). Where the sun stays down all day both times are solar noon,
	/// where it stays up they are solar midnight.
	/// </summary>
	public static class SunRiseSet
	{
		public static DateTime SunRiseTime(DateTime date, double latitude, double longitude, double utcOffset)
		{
			return Compute(date, latitude, longitude, utcOffset, true);
		}

		public static DateTime SunSetTime(DateTime date, double latitude, double longitude, double utcOffset)
		{
			return Compute(date, latitude, longitude, utcOffset, false);
		}

		private static DateTime Compute(DateTime date, double latitude, double longitude, double utcOffset, bool rise)
		{
			double lngHour = longitude / 15.0;
			double t = date.DayOfYear + ((rise ? 6.0 : 18.0) - lngHour) / 24.0;
			double m = 0.9856 * t - 3.289;
			double l = Normalize(m + 1.916 * Sin(m) + 0.020 * Sin(2 * m) + 282.634, 360.0);
			double ra = Normalize(Deg(Math.Atan(0.91764 * Math.Tan(Rad(l)))), 360.0);
			ra = (ra + Math.Floor(l / 90.0) * 90.0 - Math.Floor(ra / 90.0) * 90.0) / 15.0;
			double sinDec = 0.39782 * Sin(l);
			double cosDec = Math.Cos(Math.Asin(sinDec));
			double cosH = (Math.Cos(Rad(90.833)) - sinDec * Sin(latitude)) / (cosDec * Math.Cos(Rad(latitude)));
			cosH = Math.Max(-1.0, Math.Min(1.0, cosH));
			double h = (rise ? 360.0 - Deg(Math.Acos(cosH)) : Deg(Math.Acos(cosH))) / 15.0;
			double ut = h + ra - 0.06571 * t - 6.622 - lngHour;
			double local = Normalize(ut + utcOffset, 24.0);
			return date.Date.AddHours(local);
		}

		private static double Normalize(double value, double range)
		{
			value %= range;
			return value < 0 ? value + range : value;
		}

		private static double Sin(double degrees) { return Math.Sin(Rad(degrees)); }
		private static double Rad(double degrees) { return degrees * Math.PI / 180.0; }
		private static double Deg(double radians) { return radians * 180.0 / Math.PI; }
	}
}
