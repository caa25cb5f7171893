using System.Runtime.Serialization;

namespace SYRATO.SELLEZO.SharedContracts_.DataContracts
{
    [DataContract]
    public class FailedAcceptanceProtocol
    {
        [DataMember(Order = 1)]
        public string TestDescription { get; set; }
    }
}
