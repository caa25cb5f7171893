using System;
using System.Runtime.Serialization;

namespace SYRATO.SELLEZO.SharedContracts_.DataContracts
{
    [DataContract]
    public class SimpleFileInformation
    {
        [DataMember(Order = 1)]
        public Guid Id { get; set; }
        [DataMember(Order = 2)]
        public string FileName { get; set; }
        [DataMember(Order = 3)]
        public string Alias { get; set; }
        [DataMember(Order = 4)]
        public string Parameters { get; set; }
        [DataMember(Order = 5)]
        public bool IsUploadManually { get; set; }
    }
}
