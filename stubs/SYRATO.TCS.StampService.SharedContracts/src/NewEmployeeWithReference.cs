// Stand-in: data contract of the TCS StampService (separate SYRATO product, not in the first commit),
// written from the SELLEZO callers (SYRATO.SELLEZO.ServerApp UserController, SYRATO.SELLEZO.TcsServiceClient IDataChanges).
using System;
using System.Runtime.Serialization;

namespace SYRATO.TCS.StampService.SharedContracts.DataContracts
{
    [DataContract]
    public class NewEmployeeWithReference
    {
        [DataMember(Order = 1)]
        public Guid ReferenceEmployeeId { get; set; }
        [DataMember(Order = 2)]
        public string DisplayName { get; set; }
        [DataMember(Order = 3)]
        public string Name { get; set; }
        [DataMember(Order = 4)]
        public string FirstName { get; set; }
        [DataMember(Order = 5)]
        public string Salutation { get; set; }
        [DataMember(Order = 6)]
        public DateTime Entry { get; set; }
        [DataMember(Order = 7)]
        public DateTime? Birthday { get; set; }
        [DataMember(Order = 8)]
        public string City { get; set; }
        [DataMember(Order = 9)]
        public string PostalCode { get; set; }
        [DataMember(Order = 10)]
        public string Street { get; set; }
        [DataMember(Order = 11)]
        public string Mail { get; set; }
        [DataMember(Order = 12)]
        public string Telephone { get; set; }
    }
}
