using System.Runtime.Serialization;

namespace SYRATO.SELLEZO.SharedContracts_.DataContracts.TSE
{
    [DataContract]
    public class TseConfiguration
    {
        [DataMember(Order = 1)]
        public string Url { get; set; }
    }
}
