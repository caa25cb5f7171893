using System;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using SYRATO.CommonClasses;
using SYRATO.CommonExtensions;
using Xunit;

namespace Foundation.Tests
{
    public class CommonExtensionsTests
    {
        private static DateTime D(int day, int hour, int minute = 0) => new DateTime(2024, 2, day, hour, minute, 0);

        [Fact]
        public void TimeRanges_MergeOverlapDaysAndRangeTests()
        {
            var merged = new[] { new TimeRange(D(1, 12), D(1, 13)), new TimeRange(D(1, 9), D(1, 10)), new TimeRange(D(1, 8), D(1, 9)), new TimeRange(D(1, 8, 30), D(1, 8, 45)) }
                .Merge().ToArray();
            Assert.Equal(new[] { (D(1, 8), D(1, 10)), (D(1, 12), D(1, 13)) }, merged.Select(x => (x.From, x.To)));

            var overlap = new[] { new TimeRange(D(1, 8), D(1, 12)), new TimeRange(D(1, 10), D(2, 1)) }.Overlap();
            Assert.Equal((D(1, 10), D(1, 12)), (overlap.From, overlap.To));
            Assert.Same(TimeRange.Empty, new TimeRange(D(1, 8), D(1, 9)).Overlap(new TimeRange(D(1, 10), D(1, 11))));

            Assert.Equal(new[] { D(1, 0), D(2, 0), D(3, 0) }, new TimeRange(D(1, 23), D(3, 1)).Days());
            Assert.True(D(1, 9).IsInRange(new TimeRange(D(1, 8), D(1, 9))));
            Assert.False(D(1, 9).IsInRangeExcludeUpperBorder(new TimeRange(D(1, 8), D(1, 9))));
            var span = new[] { new TimeRange(D(1, 8), D(1, 9)) }.ToDatedTimeSpans().Single();
            Assert.True(D(1, 9).IsInRange(span));
            Assert.False(D(1, 8).IsInRangeExcludeBorders(span));
        }

        [Fact]
        public void Dates_RoundingWeeksWorkingDaysAndMonths()
        {
            Assert.Equal(D(1, 10, 15), new DateTime(2024, 2, 1, 10, 14, 29, 600).RoundToMinutes());
            Assert.Equal(D(2, 0), new DateTime(2024, 2, 1, 23, 45, 0).RoundToHours());
            Assert.Equal(D(1, 10, 14).AddSeconds(30), new DateTime(2024, 2, 1, 10, 14, 29, 500).RoundToSeconds());
            Assert.Equal(TimeSpan.FromHours(2), new TimeSpan(1, 29, 30).RoundToHours());
            Assert.Equal(TimeSpan.FromSeconds(1), TimeSpan.FromMilliseconds(1750).NoMilliseconds());

            // 2024-02-01 is a Thursday: three working days later is Tuesday the 6th.
            Assert.Equal(D(6, 0), D(1, 0).AddWorkingDays(3));
            Assert.Equal(D(29, 0), D(1, 0).StartOfWeek(DayOfWeek.Monday).AddDays(28).AddDays(3).EndOfTheMonth());
            var week = D(4, 15).WeekTimeRange();  // a Sunday
            Assert.Equal((D(1, 0).AddDays(-3), D(4, 0).Add(new TimeSpan(0, 23, 59, 59, 999))), (week.From, week.To));
        }

        private enum Farbe { [Description("Rot")] Red, Green }

        [Fact]
        public void StringsEnumsJoinsAndPredicates()
        {
            Assert.Equal("ab", "abc".Left(2));
            Assert.Equal("bc", "abc".Right(2));
            Assert.Equal("abc", "abc".Right(5));
            Assert.Throws<ArgumentOutOfRangeException>(() => "abc".Left(-1));
            Assert.Equal("a, b", new[] { "a", "b" }.SeparatedBy(", "));

            Assert.Equal("Rot", Farbe.Red.GetEnumDescription());
            Assert.Equal("Green", Farbe.Green.GetEnumDescription());
            Assert.Throws<ArgumentNullException>(() => ((Farbe)7).GetEnumDescription());

            var left = new[] { ("KB1", "1.0"), ("KB1", "2.0"), ("KB2", "1.0") };
            Assert.Equal(new[] { ("KB1", "2.0"), ("KB2", "1.0") }, left.LeftExcludingJoin(new[] { ("KB1", "1.0") }, x => (x.Item1, x.Item2), y => y, (x, y) => x));

            Expression<Func<int, bool>> positive = x => x > 0, even = y => y % 2 == 0;
            Assert.Equal(new[] { 2 }, new[] { -2, 1, 2 }.Where(positive.And(even).Compile()));
            Assert.Equal(new[] { -2, 1, 2 }, new[] { -2, 1, 2 }.Where(positive.Or(even).Compile()));
        }
    }
}
