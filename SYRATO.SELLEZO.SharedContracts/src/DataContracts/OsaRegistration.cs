using System;
using System.Runtime.Serialization;

namespace SYRATO.SELLEZO.SharedContracts_.DataContracts
{
    [DataContract]
    public class OsaRegistration
    {
        [DataMember(Order = 1)]
        public Guid Osa { get; set; }
        [DataMember(Order = 2)]
        public string Name { get; set; }
        [DataMember(Order = 3)]
        public string Street { get; set; }
        [DataMember(Order = 4)]
        public string Postal { get; set; }
        [DataMember(Order = 5)]
        public string City { get; set; }
        [DataMember(Order = 6)]
        public string Email { get; set; }
        [DataMember(Order = 7)]
        public string TechEmail { get; set; }
        [DataMember(Order = 8)]
        public string UpdatesEmail { get; set; }
    }
}
