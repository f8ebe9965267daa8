using System;
using System.Collections.Generic;

namespace Common.Helpers
{
	/// <summary>
	/// Day-of-week lookups that honour special dates (bank holidays run as another day), and the date/time texts shown to the player.
	/// </summary>
	public static class DateHelper
	{
		/// <summary>
		/// Same numbers as System.DayOfWeek (Sunday is 0), as stored in the timetable's SpecialDateDayOfWeek.
		/// </summary>
		public enum Day { Sunday = 0, Monday = 1, Tuesday = 2, Wednesday = 3, Thursday = 4, Friday = 5, Saturday = 6 }

		private static Dictionary<DateTime, Day> specialDates = new Dictionary<DateTime, Day>();

		/// <summary>
		/// From now on the given date runs as the given day; a later call for the same date replaces it.
		/// </summary>
		public static void AddSpecialDate(DateTime date, Day day)
		{
			specialDates[date.Date] = day;
		}

		public static Day GetDayOfWeek(DateTime date)
		{
			Day day;
			if (specialDates.TryGetValue(date.Date, out day))
				return day;
			return (Day)(int)date.DayOfWeek;
		}

		public static bool IsWeekend(DateTime date)
		{
			return date.DayOfWeek == DayOfWeek.Saturday || date.DayOfWeek == DayOfWeek.Sunday;
		}

		/// <summary>
		/// A holiday is any special date.
		/// </summary>
		public static bool IsHoliday(DateTime date)
		{
			return specialDates.ContainsKey(date.Date);
		}

		public static string FormatTime(DateTime time)
		{
			return time.ToString("HH:mm");
		}

		public static string FormatTimeLong(DateTime time)
		{
			return time.ToString("HH:mm:ss");
		}

		public static string FormatDate(DateTime date)
		{
			return date.ToString("dd-MM-yyyy");
		}

		public static string FormatDateLong(DateTime date)
		{
			return date.ToString("dddd d MMMM yyyy");
		}

		public static string Format(DateTime dateTime)
		{
			return FormatDate(dateTime) + " " + FormatTime(dateTime);
		}
	}
}
