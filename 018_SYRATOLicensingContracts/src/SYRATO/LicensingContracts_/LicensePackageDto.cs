using System.Runtime.Serialization;

namespace SYRATO.LicensingContracts_
{
    [DataContract]
    public class LicensePackageDto
    {
        [DataMember(Order = 1)]
        public string Package { get; set; }
    }
}
