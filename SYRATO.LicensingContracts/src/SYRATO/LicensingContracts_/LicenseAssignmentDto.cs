using System;
using System.Runtime.Serialization;

namespace SYRATO.LicensingContracts_
{
    [DataContract]
    public class LicenseAssignmentDto
    {
        [DataMember(Order = 1)]
        public int ProductId { get; set; }
        [DataMember(Order = 2)]
        public Guid UserId { get; set; }

        public LicenseAssignmentDto()
        {
        }

        public LicenseAssignmentDto(int productId, Guid userId)
        {
            ProductId = productId;
            UserId = userId;
        }
    }
}
