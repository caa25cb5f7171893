using System.Runtime.Serialization;

namespace SYRATO.SELLEZO.SharedContracts_.DataContracts
{
    [DataContract]
    public class JpsResourceKeyDto
    {
        [DataMember(Order = 1)]
        public int CompanyId { get; set; }
        [DataMember(Order = 2)]
        public int ResourceId { get; set; }
    }
}
