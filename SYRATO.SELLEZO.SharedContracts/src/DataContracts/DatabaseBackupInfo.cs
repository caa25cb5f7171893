using System;
using System.Runtime.Serialization;

namespace SYRATO.SELLEZO.SharedContracts_.DataContracts
{
    [DataContract]
    public class DatabaseBackupInfo
    {
        [DataMember(Order = 1)]
        public Guid OsaId { get; set; }
        [DataMember(Order = 2)]
        public string SellezoId { get; set; }
        [DataMember(Order = 3)]
        public string MachineName { get; set; }
        [DataMember(Order = 4)]
        public DateTime Date { get; set; }
        [DataMember(Order = 5)]
        public string Message { get; set; }
        [DataMember(Order = 6)]
        public string DatabaseName { get; set; }
        [DataMember(Order = 7)]
        public string HostAndInstance { get; set; }
    }
}
