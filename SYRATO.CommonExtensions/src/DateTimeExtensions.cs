/*
 * Extension methods that trim or round DateTime values, test them against ranges, and compute week
 * and month boundaries and working-day offsets. Each nullable overload returns null for null and
 * otherwise calls its non-nullable counterpart. The range tests come as pairs over TimeRange (From
 * to To) and DatedTimeSpan (Start to Start + Duration), and differ only in which borders count as
 * inside. The rounding methods rebuild the value from its date parts and then add whole units
 * back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SYRATO.CommonClasses;

namespace SYRATO.CommonExtensions
{
    public static class DateTimeExtensions
    {
        /// <summary>
        /// Only the millisecond component is subtracted, so Kind is kept and ticks finer than a
        /// millisecond stay in the result.
        /// </summary>
        public static DateTime NoMilliseconds(this DateTime dateTime)
            => dateTime.AddMilliseconds(-dateTime.Millisecond);

        public static DateTime? NoMilliseconds(this DateTime? dateTime)
        {
            if (dateTime == null)
                return null;
            return dateTime.Value.NoMilliseconds();
        }

        /// <summary>
        /// Cuts to the minute, then adds the seconds plus one when milliseconds are 500 or more, so
        /// 12:00:59.500 becomes 12:01:00 because AddSeconds carries over. The rebuilt value has
        /// DateTimeKind.Unspecified.
        /// </summary>
        public static DateTime RoundToSeconds(this DateTime dateTime)
        {
            DateTime result = new DateTime(dateTime.Year, dateTime.Month, dateTime.Day,
                dateTime.Hour, dateTime.Minute, 0);
            var seconds = dateTime.Second;
            result = result.AddSeconds((dateTime.Millisecond < 500 ? 0 : 1) + seconds);
            return result;
        }

        public static DateTime? RoundToSeconds(this DateTime? dateTime)
        {
            if (dateTime == null)
                return null;
            return dateTime.Value.RoundToSeconds();
        }

        public static DateTime RoundToMinutes(this DateTime dateTime)
        {
            DateTime result = new DateTime(dateTime.Year, dateTime.Month, dateTime.Day,
                dateTime.Hour, 0, 0);
            var minutes = dateTime.Minute;
            // Milliseconds are rounded into seconds first, so 10:14:29.600 counts as 30 seconds
            // and becomes 10:15:00, while 10:14:29.400 becomes 10:14:00.
            result = result.AddMinutes(((dateTime.Millisecond < 500 ? 0 : 1) + dateTime.Second < 30 ? 0 : 1) + minutes);
            return result;
        }

        public static DateTime? RoundToMinutes(this DateTime? dateTime)
        {
            if (dateTime == null)
                return null;
            return dateTime.Value.RoundToMinutes();
        }

        public static DateTime RoundToHours(this DateTime dateTime)
        {
            DateTime result = new DateTime(dateTime.Year, dateTime.Month, dateTime.Day,
                0, 0, 0);
            var hours = dateTime.Hour;
            // Applies the same chain of rounding: 10:29:30 gives 29 + 1 = 30 minutes, which rounds
            // up to 11:00:00.
            result = result.AddHours((dateTime.Minute + ((dateTime.Millisecond < 500 ? 0 : 1) + dateTime.Second < 30 ? 0 : 1) < 30 ? 0 : 1) + hours);
            return result;
        }

        public static DateTime? RoundToHours(this DateTime? dateTime)
        {
            if (dateTime == null)
                return null;
            return dateTime.Value.RoundToHours();
        }

        public static bool IsInRange(this DateTime dateTime, TimeRange timeRange)
            => (timeRange.From <= dateTime) && (dateTime <= timeRange.To);

        /// <summary>
        /// The end is Start + Duration, so a zero Duration makes the range a single instant.
        /// </summary>
        public static bool IsInRange(this DateTime dateTime, DatedTimeSpan datedTimeSpan)
            => (datedTimeSpan.Start <= dateTime) && (dateTime <= datedTimeSpan.Start + datedTimeSpan.Duration);

        public static bool IsInRangeExcludeBorders(this DateTime dateTime, TimeRange timeRange)
            => (timeRange.From < dateTime) && (dateTime < timeRange.To);

        public static bool IsInRangeExcludeBorders(this DateTime dateTime, DatedTimeSpan datedTimeSpan)
            => (datedTimeSpan.Start < dateTime) && (dateTime < datedTimeSpan.Start + datedTimeSpan.Duration);

        public static bool IsInRangeExcludeLowerBorder(this DateTime dateTime, TimeRange timeRange)
            => (timeRange.From < dateTime) && (dateTime <= timeRange.To);

        public static bool IsInRangeExcludeLowerBorder(this DateTime dateTime, DatedTimeSpan datedTimeSpan)
            => (datedTimeSpan.Start < dateTime) && (dateTime <= datedTimeSpan.Start + datedTimeSpan.Duration);

        public static bool IsInRangeExcludeUpperBorder(this DateTime dateTime, TimeRange timeRange)
            => (timeRange.From <= dateTime) && (dateTime < timeRange.To);

        public static bool IsInRangeExcludeUpperBorder(this DateTime dateTime, DatedTimeSpan datedTimeSpan)
            => (datedTimeSpan.Start <= dateTime) && (dateTime < datedTimeSpan.Start + datedTimeSpan.Duration);

        public static DateTime StartOfWeek(this DateTime dateTime, DayOfWeek startOfWeek)
        {
            // Adding 7 keeps the value non-negative before the modulo: Sunday (0) with a Monday
            // start gives (7 - 1) % 7 = 6 days back.
            int diff = (7 + (dateTime.DayOfWeek - startOfWeek)) % 7;
            var date = dateTime.AddDays(-diff);
            return date.Date;
        }

        public static DateTime AddWorkingDays(this DateTime dateTime, int numberOfDays, DayOfWeek[] workdays = null)
        {
            if (workdays == null)
                workdays = Enumerable.Range(1, 5).Select(dayNumber => (DayOfWeek) dayNumber).ToArray();
            // This is midnight of the Sunday that opens the week, so adding a DayOfWeek number
            // lands on that weekday in the same week.
            DateTime monday = dateTime.StartOfWeek(DayOfWeek.Sunday);
            var workdaysWithIndexes =
                workdays.Select((x, i) => new KeyValuePair<int, DateTime>(i, monday.AddDays((int)x))).ToArray();
            // dateTime must equal one of these midnight dates, so it must be a listed workday with
            // no time part, or First throws InvalidOperationException.
            var currentPair = workdaysWithIndexes.First(pair => pair.Value.Equals(dateTime));
            var indexOfCurrentWorkday = currentPair.Key;
            var indexOfTargetWorkday = (indexOfCurrentWorkday + numberOfDays) % workdays.Length;
            // Each full cycle of the list counts as one week, plus one more when the index wraps:
            // Friday (index 4) plus 1 gives index 0 and one week, which is next Monday.
            var weeksToThisDay = numberOfDays/workdays.Length + (indexOfTargetWorkday < indexOfCurrentWorkday ? 1 : 0);
            var targetWorkdayPair = workdaysWithIndexes.First(pair => pair.Key == indexOfTargetWorkday);
            return targetWorkdayPair.Value.AddDays(7*weeksToThisDay);
        }

        public static TimeRange WeekTimeRange(this DateTime pointInTime)
        {
            DateTime mondayThisWeek;
            var pointInTimeWithZeroTime = pointInTime.Date;
            var dayOfWeek = pointInTimeWithZeroTime.DayOfWeek;
            // DayOfWeek numbers Sunday as 0, so Sunday is taken as the last day of its week, six
            // days after that week's Monday.
            if (dayOfWeek != DayOfWeek.Sunday)
            {
                var days = dayOfWeek - DayOfWeek.Monday;
                mondayThisWeek = pointInTimeWithZeroTime.AddDays(-days);
            }
            else
                mondayThisWeek = pointInTimeWithZeroTime.AddDays(-6);

            // The range ends one millisecond before the next Monday, so inclusive range checks
            // cover the whole week.
            var sundayThisWeek =
                mondayThisWeek.Add(new TimeSpan(6, 23, 59, 59, 999));
            return new TimeRange(mondayThisWeek, sundayThisWeek);
        }

        public static DateTime BeginningOfTheMonth(this DateTime date)
            => new DateTime(date.Year, date.Month, 1);

        /// <summary>
        /// The first of the next month minus one day is the last day at midnight, for any month
        /// length.
        /// </summary>
        public static DateTime EndOfTheMonth(this DateTime date)
            => new DateTime(date.Year, date.Month, 1).AddMonths(1).AddDays(-1);
    }
}
