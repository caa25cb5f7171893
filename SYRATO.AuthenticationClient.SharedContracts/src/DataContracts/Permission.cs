/*
 * Data contract for a permission: a Guid id, name, default flag, owning ApplicationId and path,
 * with a readable ToString.
 */
using System;
using System.Runtime.Serialization;

namespace SYRATO.AuthenticationClientShared_.DataContracts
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

        /// <summary>
        /// Formats all five members in a fixed order. For example, Name "Read", DefaultValue true,
        /// ApplicationId 3 and Path "/a" give "Id=... Name=Read DefaultValue=True ApplicationId=3
        /// Path=/a".
        /// </summary>
        public override string ToString()
        {
            return string.Format("Id={0} Name={1} DefaultValue={2} ApplicationId={3} Path={4}", Id, Name, DefaultValue, ApplicationId, Path);
        }
    }
}
