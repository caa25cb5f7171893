using System.Collections.Generic;
using System.Runtime.Serialization;

namespace SYRATO.SELLEZO.SharedContracts_.DataContracts
{
    [DataContract]
    public class ClientSoftwareDifferences
    {
        [DataMember(Order = 1)]
        public IEnumerable<SoftwareDto> DifferentVersionOnClient { get; set; }
        [DataMember(Order = 2)]
        public IEnumerable<SoftwareDto> InstalledUnknownToSellezo { get; set; }
        [DataMember(Order = 3)]
        public IEnumerable<SoftwareDto> UninstalledOnClient { get; set; }
    }
}
