using System;

namespace SYRATO.CommonClasses
{
    /// <summary>
    /// A duration that begins at a given point in time.
    /// </summary>
    public class DatedTimeSpan
    {
        public DatedTimeSpan(DateTime start, TimeSpan duration)
        {
            Start = start;
            Duration = duration;
        }

        public DateTime Start { get; }
        public TimeSpan Duration { get; }
    }
}
