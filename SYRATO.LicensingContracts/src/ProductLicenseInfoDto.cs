/*
 * Describes one product license allotment as a data contract. It records how many licenses there
 * are, of what kind, over what time range, how many are assigned, and the package and note they
 * belong to.
 */
using System;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using System.Runtime.Serialization;

namespace SYRATO.LicensingContracts_
{
    [DataContract]
    public  class  ProductLicenseInfoDto
    {
        [DataMember(Order = 1)]
        public Guid Id { get; set; } = Guid.NewGuid();

        [DataMember(Order = 2)]
        public int ProductId { get; set; }

        [DataMember(Order = 3)]
        public string ProductName { get; set; }

        [DataMember(Order = 4)]
        public int LicenseCount { get; set; }

        [DataMember(Order = 5)]
        public KindOfLicense KindOfLicense { get; set; }

        /// <summary>
        /// The start and end are plain DateTime values, and nothing here checks their order or
        /// their Kind.
        /// </summary>
        [DataMember(Order = 6)]
        public DateTime TimeRangeStart { get; set; }

        [DataMember(Order = 7)]
        public DateTime TimeRangeEnd { get; set; }

        [DataMember(Order = 8)]
        public int AssignedCount { get; set; }

        [DataMember(Order = 9)]
        public Guid LicensePackageId { get; set; }

        [DataMember(Order = 10)]
        public string LicenseNote { get; set; }
    }
}
