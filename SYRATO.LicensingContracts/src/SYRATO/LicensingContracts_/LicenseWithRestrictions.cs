using System.Collections.Generic;
using System.Runtime.Serialization;

namespace SYRATO.LicensingContracts_
{
    [DataContract]
    public class LicenseWithRestrictions
    {
        [DataMember(Order = 1)]
        public int LicenseId { get; set; }
        [DataMember(Order = 2)]
        public List<LicenseRestriction> Restrictions { get; set; }
    }
}
