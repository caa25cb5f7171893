/*
 * Per-user permission entry: a Guid id with an explicit grant flag, with no name or default value.
 */
using System;
using System.Runtime.Serialization;

namespace SYRATO.AuthenticationClientShared_.DataContracts
{
    [DataContract]
    public class SyratoUserPermission
    {
        [DataMember(Order = 1)]
        public Guid Id { get; set; }

        [DataMember(Order = 2)]
        public bool IsGranted { get; set; }
    }
}
