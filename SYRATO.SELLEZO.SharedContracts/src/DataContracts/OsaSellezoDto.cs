using System;
using System.Runtime.Serialization;

namespace SYRATO.SELLEZO.SharedContracts_.DataContracts
{
    [DataContract]
    public class OsaSellezoDto
    {
        [DataMember(Order = 1)]
        public Guid OsaId { get; private set; }

        [DataMember(Order = 2)]
        public string SellezoId { get; private set; }

        public OsaSellezoDto(Guid osaId, string sellezoId)
        {
            OsaId = osaId;
            SellezoId = sellezoId;
        }
    }
}
