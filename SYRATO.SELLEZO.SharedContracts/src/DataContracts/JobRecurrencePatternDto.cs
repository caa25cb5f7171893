using System;
using System.Runtime.Serialization;

namespace SYRATO.SELLEZO.SharedContracts_.DataContracts
{
    [DataContract]
    public class JobRecurrencePatternDto
    {
        [DataMember(Order = 1)]
        public bool Monday { get; set; }
        [DataMember(Order = 2)]
        public bool Tuesday { get; set; }
        [DataMember(Order = 3)]
        public bool Wednesday { get; set; }
        [DataMember(Order = 4)]
        public bool Thursday { get; set; }
        [DataMember(Order = 5)]
        public bool Friday { get; set; }
        [DataMember(Order = 6)]
        public bool Saturday { get; set; }
        [DataMember(Order = 7)]
        public bool Sunday { get; set; }
        [DataMember(Order = 8)]
        public bool Alldays { get; set; }
        [DataMember(Order = 9)]
        public bool RunOncePerDay { get; set; }
        [DataMember(Order = 10)]
        public TimeSpan PointInTimeForDailyRun { get; set; }
        [DataMember(Order = 11)]
        public TimeSpan StartFromPointInTime { get; set; }
        [DataMember(Order = 12)]
        public TimeSpan StopAtPointInTime { get; set; }
        [DataMember(Order = 13)]
        public int PeriodInMinutes { get; set; }
    }
}
