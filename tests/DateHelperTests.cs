/*
 * Checks DateHelper's day-of-week and holiday rules with special dates, its time formats, and the
 * sunrise and sunset times from SunRiseSet.
 */
using System;
using Common.Helpers;
using SimpleSignals.TimeTable;
using Xunit;

namespace Tests
{
    public class DateHelperTests
    {
        [Fact]
        public void SpecialDatesRunAsTheirDayAndCountAsHolidays()
        {
            var monday = new DateTime(2031, 4, 14, 15, 30, 0);
            Assert.Equal(DateHelper.Day.Monday, DateHelper.GetDayOfWeek(monday));
            Assert.False(DateHelper.IsHoliday(monday));

            var dates = new SpecialDates();
            // The new SpecialDates is never handed to DateHelper, yet the lookups below change, so
            // an entry added here is seen by DateHelper.
            dates.Add(monday.Date, new SpecialDate { actualDate = monday.Date, description = "Easter Monday", day = DateHelper.Day.Sunday });

            Assert.Equal(DateHelper.Day.Sunday, DateHelper.GetDayOfWeek(monday));
            // Any time on that date counts as a holiday, here 20:30.
            Assert.True(DateHelper.IsHoliday(monday.AddHours(5)));
            // Running as Sunday does not make the day a weekend, and the days on either side keep
            // their own weekday.
            Assert.False(DateHelper.IsWeekend(monday));
            Assert.Equal(DateHelper.Day.Tuesday, DateHelper.GetDayOfWeek(monday.AddDays(1)));
            Assert.True(DateHelper.IsWeekend(monday.AddDays(-1)));
            Assert.Equal(DateHelper.Day.Saturday, (DateHelper.Day)6);
        }

        [Fact]
        public void TimesAreShownOnThe24HourClock()
        {
            var t = new DateTime(2031, 1, 2, 19, 5, 9);
            // FormatTime drops the seconds that FormatTimeLong keeps.
            Assert.Equal("19:05", DateHelper.FormatTime(t));
            Assert.Equal("19:05:09", DateHelper.FormatTimeLong(t));
        }

        [Fact]
        public void SunRiseAndSetFollowTheSeasonAndPlace()
        {
            // 52.37 N, 4.90 E in summer time (UTC+2): about 05:18 and 22:06 on 21 June.
            var june = new DateTime(2031, 6, 21);
            // The last argument is the offset from UTC in hours.
            DateTime rise = SunRiseSet.SunRiseTime(june, 52.37, 4.90, 2);
            DateTime set = SunRiseSet.SunSetTime(june, 52.37, 4.90, 2);
            // Each check allows ten minutes either side of the expected time.
            Assert.InRange(rise, june.AddHours(5).AddMinutes(8), june.AddHours(5).AddMinutes(28));
            Assert.InRange(set, june.AddHours(21).AddMinutes(56), june.AddHours(22).AddMinutes(16));
            // In December (UTC+1) the day is much shorter: about 08:48 to 16:29.
            var dec = new DateTime(2031, 12, 21);
            Assert.InRange(SunRiseSet.SunRiseTime(dec, 52.37, 4.90, 1), dec.AddHours(8).AddMinutes(38), dec.AddHours(8).AddMinutes(58));
            Assert.InRange(SunRiseSet.SunSetTime(dec, 52.37, 4.90, 1), dec.AddHours(16).AddMinutes(19), dec.AddHours(16).AddMinutes(39));
        }
    }
}
