using System.Collections.Generic;
using System.Runtime.Serialization;

namespace SYRATO.LicensingContracts_
{
    [DataContract]
    public class LicenseInfoWithUserRestrictionDto
    {
        [DataMember(Order = 1)]
        public ConcurrentProductLicenseInfo LicenseInfo { get; set; }
        [DataMember(Order = 2)]
        public List<LicenseRestriction> UsersRestriction { get; set; }
    }
}
