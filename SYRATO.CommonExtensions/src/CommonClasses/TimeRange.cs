using System;

namespace SYRATO.CommonClasses
{
    /// <summary>
    /// A span of time between two points; both ends are part of the range (see IsInRange).
    /// To can be moved, which Merge uses to widen a range.
    /// </summary>
    public class TimeRange
    {
        /// <summary>
        /// The result of an overlap of two ranges that do not overlap.
        /// </summary>
        public static readonly TimeRange Empty = new TimeRange(DateTime.MinValue, DateTime.MinValue);

        public TimeRange(DateTime from, DateTime to)
        {
            From = from;
            To = to;
        }

        public DateTime From { get; }
        public DateTime To { get; set; }
    }
}
