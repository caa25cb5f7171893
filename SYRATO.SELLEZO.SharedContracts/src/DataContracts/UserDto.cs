using System;
using System.Runtime.Serialization;

namespace SYRATO.SELLEZO.SharedContracts_.DataContracts
{
    [DataContract]
    public class UserDto
    {
        [DataMember(Order = 1)]
        public Guid Id { get; set; }
        [DataMember(Order = 2)]
        public string Username { get; set; }
        [DataMember(Order = 3)]
        public string Password { get; set; }
        [DataMember(Order = 4)]
        public string Salutation { get; set; }
        [DataMember(Order = 5)]
        public string PreName { get; set; }
        [DataMember(Order = 6)]
        public string LastName { get; set; }
        [DataMember(Order = 7)]
        public string Company { get; set; }
        [DataMember(Order = 8)]
        public string UserLanguage { get; set; }
        [DataMember(Order = 9)]
        public int? VcsUserId { get; set; }
        [DataMember(Order = 10)]
        public Guid? TcsUserId { get; set; }
        [DataMember(Order = 11)]
        public Guid? RmaResourceId { get; set; }
        [DataMember(Order = 12)]
        public JpsResourceKeyDto JpsResourceKeyDto { get; set; }
        [DataMember(Order = 13)]
        public UserPermissionDto[] Permissions { get; set; }
        [DataMember(Order = 14)]
        public RoleDto[] Roles { get; set; }
        [DataMember(Order = 15)]
        public bool IsSellezoAdmin { get; set; }
    }
}
