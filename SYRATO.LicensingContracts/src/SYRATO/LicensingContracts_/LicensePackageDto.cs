using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace SYRATO.LicensingContracts_
{
    [DataContract]
    public class LicensePackageDto
    {
        [DataMember(Order = 1)]
        public Guid Id { get; set; }
        [DataMember(Order = 2)]
        public DateTime CreateDate { get; set; }
        [DataMember(Order = 3)]
        public Guid OsaId { get; set; }
        [DataMember(Order = 4)]
        public string SellezoId { get; set; }
        [DataMember(Order = 5)]
        public int Version { get; set; }
        [DataMember(Order = 6)]
        public List<ProductLicenseInfoDto> ProductLicenseInfos { get; set; }
    }
}
