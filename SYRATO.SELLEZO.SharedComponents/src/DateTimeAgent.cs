/*
 * Exposes the clock through IDateTimeAgent and converts UTC values to the Windows zone "W. Europe
 * Standard Time".
 */
namespace SYRATO.SELLEZO.SharedComponents_
{
    using System;
    using SYRATO.SELLEZO.OperationContracts_.Shared;

    public class DateTimeAgent : IDateTimeAgent
    {
        public DateTime? ChangeUtcToWesternEuropeStandardTime(DateTime? datetTimeUtc)
        {
            if (!datetTimeUtc.HasValue)
            {
                return null;
            }

            // The zone is looked up on every call, and the conversion applies daylight saving, so
            // 12:00 UTC becomes 13:00 in winter and 14:00 in summer.
            var easternStandardTimeZoneInfo = TimeZoneInfo.FindSystemTimeZoneById("W. Europe Standard Time");

            return TimeZoneInfo.ConvertTimeFromUtc(datetTimeUtc.Value, easternStandardTimeZoneInfo);
        }

        public DateTime DateTimeNow()
        {
            // Now and Today use the server's local zone, while UtcNow does not.
            return DateTime.Now;
        }

        public DateTime DateTimeUtcNow()
        {
            return DateTime.UtcNow;
        }

        public DateTime DateTimeToday()
        {
            // The time part is midnight of the local date.
            return DateTime.Today;
        }
    }
}
