using System;
using System.Runtime.Serialization;

namespace SYRATO.SELLEZO.SharedContracts_.DataContracts
{
    [DataContract]
    public class RolePermissionDto
    {
        [DataMember(Order = 1)]
        public Guid PermissionId { get; set; }
        [DataMember(Order = 2)]
        public string PermissionName { get; set; }
        [DataMember(Order = 3)]
        public string Path { get; set; }
        [DataMember(Order = 4)]
        public bool IsGranted { get; set; }
    }
}
