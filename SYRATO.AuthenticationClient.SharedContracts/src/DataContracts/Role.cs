/*
 * Minimal role data contract that holds only a Guid id and a name.
 */
using System;
using System.Runtime.Serialization;

namespace SYRATO.AuthenticationClientShared_.DataContracts
{
    [DataContract]
    public class Role
    {
        [DataMember(Order = 1)]
        public Guid Id { get; set; }

        [DataMember(Order = 2)]
        public string Name { get; set; }
    }
}
