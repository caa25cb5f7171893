using System;
using System.Runtime.Serialization;

namespace SYRATO.SELLEZO.SharedContracts_.DataContracts
{
    [DataContract]
    public class VcsUserDto
    {
        [DataMember(Order = 1)]
        public int Id { get; set; }
        [DataMember(Order = 2)]
        public string Name { get; set; }
        [DataMember(Order = 3)]
        public string Company { get; set; }
        [DataMember(Order = 4)]
        public int EmployeeNumber { get; set; }
        [DataMember(Order = 5)]
        public Guid? TcsEmployeeId { get; set; }
    }
}
