/*
 * Immutable weekly schedule with two modes, chosen by RunOncePerDay. In once-a-day mode the day
 * flags and PointInTimeForDailyRun matter, and the window and period are zero. In periodical mode
 * the day flags, StartFromPointInTime, StopAtPointInTime and PeriodInMinutes matter, and
 * PointInTimeForDailyRun is zero. Values are built only through the three static factories or by
 * Json.NET through the constructor marked JsonConstructor.
 */
using System;
using System.Linq;
using Newtonsoft.Json;

namespace SYRATO.MssqlMaintenance.Backup
{
    public class JobRecurrencePattern
    {
        /// <summary>
        /// Sets exactly one day flag, so Alldays is always false. runAt is not range-checked. For
        /// example, Saturday at 22:00 sets only Saturday.
        /// </summary>
        public static JobRecurrencePattern CreateOncePerWeekPattern(DayOfWeek dayOfWeek, TimeSpan runAt)
        {
            return new JobRecurrencePattern(
                monday: dayOfWeek == DayOfWeek.Monday,
                tuesday: dayOfWeek == DayOfWeek.Tuesday,
                wednesday: dayOfWeek == DayOfWeek.Wednesday,
                thursday: dayOfWeek == DayOfWeek.Thursday,
                friday: dayOfWeek == DayOfWeek.Friday,
                saturday: dayOfWeek == DayOfWeek.Saturday,
                sunday: dayOfWeek == DayOfWeek.Sunday,
                pointInTimeForDailyRun: runAt);
        }

        /// <summary>
        /// Every day runs unless it is listed. Duplicates are dropped, and listing no days makes
        /// Alldays true. No check rejects listing all seven days, which leaves every flag false.
        /// Example: 22:00 excluding Saturday and Sunday gives Monday to Friday at 22:00.
        /// </summary>
        public static JobRecurrencePattern CreateOncePerDayPattern(TimeSpan runAt, params DayOfWeek[] excludeDaysOfWeek)
        {
            var toExecute = excludeDaysOfWeek.Distinct().ToArray();
            return new JobRecurrencePattern(
                monday: !toExecute.Contains(DayOfWeek.Monday),
                tuesday: !toExecute.Contains(DayOfWeek.Tuesday),
                wednesday: !toExecute.Contains(DayOfWeek.Wednesday),
                thursday: !toExecute.Contains(DayOfWeek.Thursday),
                friday: !toExecute.Contains(DayOfWeek.Friday),
                saturday: !toExecute.Contains(DayOfWeek.Saturday),
                sunday: !toExecute.Contains(DayOfWeek.Sunday),
                pointInTimeForDailyRun: runAt);
        }

        /// <summary>
        /// Both bounds must fall in [00:00, 24:00) and runUntill must be strictly later than
        /// runFrom, so a window that crosses midnight is rejected. The period must be 1 to 60
        /// minutes, and at least one day must remain. Example: 06:00 to 20:00 every 30 minutes
        /// excluding Sunday passes every check.
        /// </summary>
        public static JobRecurrencePattern CreatePeriodicalEveryDayPattern(TimeSpan runFrom, TimeSpan runUntill, int periodInMinutes, params DayOfWeek[] excludeDaysOfWeek)
        {
            if (runFrom.TotalHours < 0 || runFrom.TotalHours >= 24)
            {
                throw new ArgumentOutOfRangeException(nameof(runFrom));
            }

            if (runUntill.TotalHours < 0 || runUntill.TotalHours >= 24)
            {
                throw new ArgumentOutOfRangeException(nameof(runUntill));
            }

            if (periodInMinutes <= 0 || periodInMinutes > 60)
            {
                throw new ArgumentOutOfRangeException(nameof(periodInMinutes));
            }

            if (runUntill.TotalHours <= runFrom.TotalHours)
            {
                throw new ArgumentException("Argument runFrom must be less than runUntill");
            }

            var toExecute = excludeDaysOfWeek.Distinct().ToArray();
            // Distinct comes first, so passing Sunday twice still counts as one excluded day, and
            // only all seven distinct days trip this check.
            if (toExecute.Length == 7)
            {
                throw new ArgumentException(nameof(excludeDaysOfWeek));
            }

            return new JobRecurrencePattern(startFromPointInTime: runFrom,
                stopAtPointInTime: runUntill,
                periodInMinutes: periodInMinutes,
                excluedDaysOfWeek: toExecute);
        }

        /// <summary>
        /// Once-a-day constructor. Alldays is true only when all seven flags are set. The
        /// periodical fields are zeroed so they cannot be mistaken for a window.
        /// </summary>
        private JobRecurrencePattern(bool monday, bool tuesday, bool wednesday, bool thursday, bool friday, bool saturday, bool sunday, TimeSpan pointInTimeForDailyRun)
        {
            this.Monday = monday;
            this.Tuesday = tuesday;
            this.Wednesday = wednesday;
            this.Thursday = thursday;
            this.Friday = friday;
            this.Saturday = saturday;
            this.Sunday = sunday;
            this.Alldays = monday && tuesday && wednesday && thursday && friday && saturday && sunday;
            this.RunOncePerDay = true;
            this.PointInTimeForDailyRun = pointInTimeForDailyRun;
            this.StartFromPointInTime = TimeSpan.Zero;
            this.StopAtPointInTime = TimeSpan.Zero;
            this.PeriodInMinutes = 0;
        }

        /// <summary>
        /// Periodical constructor. Alldays relies on the array having no duplicates, which the
        /// factory guarantees; an empty array means nothing is excluded. PointInTimeForDailyRun is
        /// zeroed.
        /// </summary>
        private JobRecurrencePattern(TimeSpan startFromPointInTime, TimeSpan stopAtPointInTime, int periodInMinutes, params DayOfWeek[] excluedDaysOfWeek)
        {
            this.Monday = !excluedDaysOfWeek.Contains(DayOfWeek.Monday);
            this.Tuesday = !excluedDaysOfWeek.Contains(DayOfWeek.Tuesday);
            this.Wednesday = !excluedDaysOfWeek.Contains(DayOfWeek.Wednesday);
            this.Thursday = !excluedDaysOfWeek.Contains(DayOfWeek.Thursday);
            this.Friday = !excluedDaysOfWeek.Contains(DayOfWeek.Friday);
            this.Saturday = !excluedDaysOfWeek.Contains(DayOfWeek.Saturday);
            this.Sunday = !excluedDaysOfWeek.Contains(DayOfWeek.Sunday);
            this.Alldays = excluedDaysOfWeek.Length == 0;
            this.RunOncePerDay = false;
            this.PointInTimeForDailyRun = TimeSpan.Zero;
            this.StartFromPointInTime = startFromPointInTime;
            this.StopAtPointInTime = stopAtPointInTime;
            this.PeriodInMinutes = periodInMinutes;
        }

        /// <summary>
        /// Json.NET matches these parameters to the serialized property names and restores all
        /// thirteen values exactly as stored. Nothing is checked or recomputed here, so Alldays and
        /// the unused mode's fields keep whatever the JSON held.
        /// </summary>
        [JsonConstructor]
        private JobRecurrencePattern(bool monday, bool tuesday, bool wednesday, bool thursday, bool friday, bool saturday, bool sunday, bool alldays, bool runOncePerDay, TimeSpan pointInTimeForDailyRun, TimeSpan startFromPointInTime, TimeSpan stopAtPointInTime, int periodInMinutes)
        {
            this.Monday = monday;
            this.Tuesday = tuesday;
            this.Wednesday = wednesday;
            this.Thursday = thursday;
            this.Friday = friday;
            this.Saturday = saturday;
            this.Sunday = sunday;
            this.Alldays = alldays;
            this.RunOncePerDay = runOncePerDay;
            this.PointInTimeForDailyRun = pointInTimeForDailyRun;
            this.StartFromPointInTime = startFromPointInTime;
            this.StopAtPointInTime = stopAtPointInTime;
            this.PeriodInMinutes = periodInMinutes;
        }

        public bool Monday { get; }

        public bool Tuesday { get; }

        public bool Wednesday { get; }

        public bool Thursday { get; }

        public bool Friday { get; }

        public bool Saturday { get; }

        public bool Sunday { get; }

        public bool Alldays { get; }

        public bool RunOncePerDay { get; }

        public TimeSpan PointInTimeForDailyRun { get; }

        public TimeSpan StartFromPointInTime { get; }

        public TimeSpan StopAtPointInTime { get; }

        public int PeriodInMinutes { get; }
    }
}
