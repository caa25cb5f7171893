using System;
using System.Runtime.Serialization;

namespace SYRATO.SELLEZO.SharedContracts_.DataContracts
{
    [DataContract]
    public class VcsCompanyDescription
    {
        [DataMember(Order = 1)]
        public string CompanyDescription { get; set; }
        [DataMember(Order = 2)]
        public string Street { get; set; }
        [DataMember(Order = 3)]
        public string PostalCode { get; set; }
        [DataMember(Order = 4)]
        public string City { get; set; }
        [DataMember(Order = 5)]
        public Guid OsaId { get; set; }
    }
}
