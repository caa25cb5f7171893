using System.Runtime.Serialization;

namespace SYRATO.SELLEZO.SharedContracts_.DataContracts
{
    [DataContract]
    public class UpdateCustomerInfoDto
    {
        [DataMember(Order = 1)]
        public OsaSellezoDto OsaSellezoDto { get; set; }
        [DataMember(Order = 2)]
        public PcInfo[] PcsWithoutSellezo { get; set; }
    }
}
