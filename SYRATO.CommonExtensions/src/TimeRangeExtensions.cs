/*
 * Time ranges are compared, merged, intersected and split into calendar days, and each range is
 * read only through its From and To. Merge and the pairwise Overlap both rely on IsOverlapping,
 * and that test treats ranges that only touch at an endpoint as overlapping. Merge and Overlap
 * also sort by From so that one forward pass can work out the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SYRATO.CommonClasses;

namespace SYRATO.CommonExtensions
{
    public static class TimeRangeExtensions
    {
        /// <summary>
        /// True unless this range ends before the other starts or starts after the other ends, so
        /// equal endpoints count as overlapping.
        /// </summary>
        public static bool IsOverlapping(this TimeRange timeRange, TimeRange otherTimeRange)
        {
            if (otherTimeRange == null)
            {
                return false;
            }
            return !(timeRange.From < otherTimeRange.From && timeRange.To < otherTimeRange.From) &&
                   !(timeRange.From > otherTimeRange.To && timeRange.To > otherTimeRange.To);
        }

        public static IEnumerable<TimeRange> Merge(this IEnumerable<TimeRange> timeRanges)
        {
            // Materialises the sequence once so that counting and sorting do not enumerate the
            // source more than once.
            var ranges = timeRanges as TimeRange[] ?? timeRanges.ToArray();
            // Zero or one range is returned as it is, with no copy.
            if (ranges.Count() < 2) return ranges;
            var list = ranges.OrderBy(x => x.From);
            var result = new List<TimeRange>();

            var first = list.First();
            // Working on a copy means that widening To never changes the caller's ranges.
            var current = new TimeRange(first.From, first.To);
            for (var i = 1; i < list.Count(); i++)
            {
                var item = list.ElementAt(i);
                // Sorted input makes this sweep work: for example, [1,3], [2,5] and [7,8] give
                // [1,5] and [7,8].
                if (IsOverlapping(current, item))
                {
                    if (current.To < item.To)
                    {
                        current.To = item.To;
                    }
                }
                else
                {
                    result.Add(current);
                    current = new TimeRange(item.From, item.To);
                }
            }
            // The last open range is only added once the loop has ended.
            result.Add(current);
            return result;
        }

        public static IEnumerable<DateTime> Days(this TimeRange timeRange)
        {
            var fromDate = timeRange.From.Date;
            // The end day is counted inclusively: day 1 at 22:00 to day 3 at 01:00 yields days 1,
            // 2 and 3.
            var toDate = timeRange.To.Date.AddDays(1);
            var numberOfDays = Math.Floor((toDate - fromDate).TotalDays);
            return Enumerable.Range(0, Convert.ToInt32(numberOfDays)).Select(x => fromDate.AddDays(x)).ToArray();
        }

        public static TimeRange Overlap(this IEnumerable<TimeRange> timeRanges)
        {
            // Folds from left to right; LINQ Aggregate with no seed throws on an empty sequence.
            return timeRanges.Aggregate((a, b) => a.Overlap(b));
        }

        public static TimeRange Overlap(this TimeRange timeRange, TimeRange otherTimeRange)
        {
            if (otherTimeRange == null)
            {
                return TimeRange.Empty;
            }
            if (!IsOverlapping(timeRange, otherTimeRange))
            {
                return TimeRange.Empty;
            }
            var ranges = new[] { timeRange, otherTimeRange };
            var list = ranges.OrderBy(x => x.From);
            // The intersection runs from the later start to the earlier end, so [1,5] and [3,8]
            // give [3,5].
            var from = list.ElementAt(1).From;
            var to = new[] { list.ElementAt(0).To, list.ElementAt(1).To }.Min();
            return new TimeRange(from, to);
        }

        public static IEnumerable<DatedTimeSpan> ToDatedTimeSpans(this IEnumerable<TimeRange> timeRanges)
        {
            // Each range becomes a start plus a duration of To minus From.
            return timeRanges.Select(timeRange => new DatedTimeSpan(timeRange.From, timeRange.To - timeRange.From));
        }
    }
}
