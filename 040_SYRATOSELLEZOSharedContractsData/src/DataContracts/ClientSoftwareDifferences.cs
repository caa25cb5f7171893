using System.Collections.Generic;
using System.Runtime.Serialization;

namespace SYRATO.SELLEZO.SharedContracts_.DataContracts
{
    [DataContract]
    public class ClientSoftwareDifferences
    {
        [DataMember(Order = 1)]
        public List<SoftwareDto> Added { get; set; }
        [DataMember(Order = 2)]
        public List<SoftwareDto> Removed { get; set; }
    }
}
