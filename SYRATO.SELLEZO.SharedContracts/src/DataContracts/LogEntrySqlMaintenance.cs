using System;
using System.Runtime.Serialization;

namespace SYRATO.SELLEZO.SharedContracts_.DataContracts
{
    [DataContract]
    public class LogEntrySqlMaintenance
    {
        [DataMember(Order = 1)]
        public LogTypeSqlMaintenance Type { get; set; }
        [DataMember(Order = 2)]
        public string Message { get; set; }
        [DataMember(Order = 3)]
        public string DatabaseName { get; set; }
        [DataMember(Order = 4)]
        public DateTime Time { get; set; }
    }
}
