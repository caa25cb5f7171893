/*
 * Durations are rounded to seconds, minutes or hours, or have their milliseconds removed. Each
 * rounding method rebuilds the TimeSpan from its Days, Hours, Minutes and Seconds parts, which
 * drops everything below the unit it keeps. A half-or-more remainder is carried upward one unit at
 * a time, and the TimeSpan constructor normalises any carry that overflows a unit. The nullable
 * overloads return null for null and otherwise call the non-nullable version.
 */
using System;

namespace SYRATO.CommonExtensions
{
    public static class TimeSpanExtensions
    {
        public static TimeSpan NoMilliseconds(this TimeSpan timeSpan)
        {
            // Subtracts only the whole-millisecond part, so ticks below one millisecond remain.
            return timeSpan.Add(new TimeSpan(0, 0, 0, 0, -timeSpan.Milliseconds));
        }

        public static TimeSpan RoundToSeconds(this TimeSpan timeSpan)
        {
            int days = timeSpan.Days;
            int hours = timeSpan.Hours;
            int minutes = timeSpan.Minutes;
            int seconds = timeSpan.Seconds;

            // Half a second or more rounds up; 59 seconds plus that 1 becomes 60, which the
            // constructor carries into the next minute.
            int milliseconds = ((timeSpan.Milliseconds < 500) ? 0 : 1);

            return new TimeSpan(days, hours, minutes, seconds + milliseconds);
        }

        public static TimeSpan RoundToMinutes(this TimeSpan timeSpan)
        {
            int days = timeSpan.Days;
            int hours = timeSpan.Hours;
            int minutes = timeSpan.Minutes;
            int seconds = timeSpan.Seconds;

            int milliseconds = ((timeSpan.Milliseconds < 500) ? 0 : 1);
            // Seconds are rounded first, so 29.5 seconds becomes 30 and rounds the minute up.
            int minutesInc = ((seconds + milliseconds) < 30 ? 0 : 1);

            return new TimeSpan(days, hours, minutes + minutesInc, 0);
        }

        public static TimeSpan RoundToHours(this TimeSpan timeSpan)
        {
            int days = timeSpan.Days;
            int hours = timeSpan.Hours;
            int minutes = timeSpan.Minutes;
            int seconds = timeSpan.Seconds;

            int milliseconds = ((timeSpan.Milliseconds < 500) ? 0 : 1);
            int minutesInc = ((seconds + milliseconds) < 30 ? 0 : 1);
            // The carry passes through each unit, so 29 minutes 59.5 seconds becomes 30 minutes
            // and rounds the hour up.
            int hoursInc = (minutes + minutesInc < 30 ? 0 : 1);

            return new TimeSpan(days, hours + hoursInc, 0, 0, 0);
        }

        public static TimeSpan? NoMilliseconds(this TimeSpan? timeSpan)
        {
            if (!timeSpan.HasValue)
            {
                return null;
            }
            return timeSpan.Value.NoMilliseconds();
        }

        public static TimeSpan? RoundToSeconds(this TimeSpan? timeSpan)
        {
            if (!timeSpan.HasValue)
            {
                return null;
            }
            return timeSpan.Value.RoundToSeconds();
        }

        public static TimeSpan? RoundToMinutes(this TimeSpan? timeSpan)
        {
            if (!timeSpan.HasValue)
            {
                return null;
            }
            return timeSpan.Value.RoundToMinutes();
        }

        public static TimeSpan? RoundToHours(this TimeSpan? timeSpan)
        {
            if (!timeSpan.HasValue)
            {
                return null;
            }
            return timeSpan.Value.RoundToHours();
        }
    }
}
