using System.Runtime.Serialization;

namespace SYRATO.SELLEZO.SharedContracts_.DataContracts
{
    [DataContract]
    public class ClientWithSyratoSoftwareDifferencesDto
    {
        [DataMember(Order = 1)]
        public OsaSellezoDto OsaSellezoDto { get; set; }
        [DataMember(Order = 2)]
        public string MachineName { get; set; }
        [DataMember(Order = 3)]
        public ClientSoftwareDifferences ClientSoftwareDifferences { get; set; }
    }
}
