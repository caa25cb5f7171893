using System;
using System.Runtime.Serialization;

namespace SYRATO.SELLEZO.SharedContracts_.DataContracts
{
    [DataContract]
    public class InstallReportData
    {
        [DataMember(Order = 1)]
        public string MachineName { get; set; }
        [DataMember(Order = 2)]
        public string KindOfOperation { get; set; }
        [DataMember(Order = 3)]
        public DateTime ReportDate { get; set; }
        [DataMember(Order = 4)]
        public DateTime InstallationDate { get; set; }
        [DataMember(Order = 5)]
        public string ProductName { get; set; }
        [DataMember(Order = 6)]
        public string Version { get; set; }
        [DataMember(Order = 7)]
        public string Publisher { get; set; }
    }
}
