using System.Runtime.Serialization;

namespace SYRATO.SELLEZO.SharedContracts_.DataContracts
{
    [DataContract]
    public class ClientWithOsa
    {
        [DataMember(Order = 1)]
        public ClientDto Client { get; set; }
        [DataMember(Order = 2)]
        public OsaSellezoDto OsaSellezoDto { get; set; }
    }
}
