using System.Collections.Generic;
using System.Runtime.Serialization;

namespace SYRATO.SELLEZO.SharedContracts_.DataContracts
{
    [DataContract]
    public class ClientExtendedDto
    {
        [DataMember(Order = 1)]
        public ClientDto Client { get; set; }
        [DataMember(Order = 2)]
        public IEnumerable<FileInformationDto> Updates { get; set; }
    }
}
