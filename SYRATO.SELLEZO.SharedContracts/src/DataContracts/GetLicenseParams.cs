using System;
using System.Runtime.Serialization;

namespace SYRATO.SELLEZO.SharedContracts_.DataContracts
{
    [DataContract]
    public class GetLicenseParams
    {
        [DataMember(Order = 1)]
        public Guid UserId { get; set; }
        [DataMember(Order = 2)]
        public int LicenseId { get; set; }
        [DataMember(Order = 3)]
        public string Username { get; set; }
        [DataMember(Order = 4)]
        public string IpAddress { get; set; }
        [DataMember(Order = 5)]
        public string Application { get; set; }
    }
}
