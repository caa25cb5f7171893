/*
 * Data contract for a group: its Guid id, name, description and member users. The Order values fix
 * the sequence of members on the wire.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace SYRATO.AuthenticationClientShared_.DataContracts
{
    [DataContract]
    public class Group
    {
        [DataMember(Order = 1)]
        public Guid Id { get; set; }

        [DataMember(Order = 2)]
        public string Name { get; set; }

        [DataMember(Order = 3)]
        public string Description { get; set; }

        [DataMember(Order = 4)]
        public IEnumerable<SyratoUser> Users { get; set; }
    }
}
