using System.Runtime.Serialization;

namespace SYRATO.SELLEZO.SharedContracts_.DataContracts
{
    [DataContract]
    public class ProductWithRequiredLicense
    {
        [DataMember(Order = 1)]
        public int LicenseId { get; set; }
        [DataMember(Order = 2)]
        public int ApplicationId { get; set; }
        [DataMember(Order = 3)]
        public string Name { get; set; }
    }
}
