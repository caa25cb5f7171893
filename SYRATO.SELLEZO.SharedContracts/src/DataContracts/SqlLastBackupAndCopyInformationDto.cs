using System;
using System.Runtime.Serialization;

namespace SYRATO.SELLEZO.SharedContracts_.DataContracts
{
    [DataContract]
    public class SqlLastBackupAndCopyInformationDto
    {
        [DataMember(Order = 1)]
        public string Type { get; set; }
        [DataMember(Order = 2)]
        public bool? CopyOnly { get; set; }
        [DataMember(Order = 3)]
        public DateTime? Date { get; set; }
    }
}
