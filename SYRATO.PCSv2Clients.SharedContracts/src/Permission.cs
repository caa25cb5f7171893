/*
 * Carries a permission as a data contract, with its five members serialized in their declared
 * Order, and formats them all as one readable line.
 */
using System;
using System.Runtime.Serialization;

namespace SYRATO.PCSv2Clients.SharedContracts
{
    [DataContract]
    public class Permission
    {
        [DataMember(Order = 1)]
        public Guid Id { get; set; }

        [DataMember(Order = 2)]
        public string Name { get; set; }

        [DataMember(Order = 3)]
        public bool DefaultValue { get; set; }

        [DataMember(Order = 4)]
        public int ApplicationId { get; set; }

        [DataMember(Order = 5)]
        public string Path { get; set; }

        public override string ToString()
        {
            // A null Name or Path shows as empty after its label.
            return $"Id={Id} Name={Name} DefaultValue={DefaultValue} ApplicationId={ApplicationId} Path={Path}";
        }
    }
}
