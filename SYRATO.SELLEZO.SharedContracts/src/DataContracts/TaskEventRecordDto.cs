using System;
using System.Runtime.Serialization;

namespace SYRATO.SELLEZO.SharedContracts_.DataContracts
{
    [DataContract]
    public class TaskEventRecordDto
    {
        [DataMember(Order = 1)]
        public Guid Id { get; set; }
        [DataMember(Order = 2)]
        public string MachineName { get; set; }
        [DataMember(Order = 3)]
        public string TaskName { get; set; }
        [DataMember(Order = 4)]
        public DateTime TimeStamp { get; set; }
        [DataMember(Order = 5)]
        public string Xml { get; set; }
    }
}
