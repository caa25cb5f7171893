using System;
using System.Runtime.Serialization;

namespace SYRATO.SELLEZO.SharedContracts_.DataContracts
{
    [DataContract]
    public class PcInfo
    {
        [DataMember(Order = 1)]
        public string Name { get; set; }
        [DataMember(Order = 2)]
        public string Product { get; set; }
        [DataMember(Order = 3)]
        public string Ip { get; set; }
        [DataMember(Order = 4)]
        public DateTime ChangeDate { get; set; }
    }
}
