/*
 * User data contract that combines identity, login, licensing, language, group and per-user
 * permission data. The nullable ids and the nested JpsResourceKey hold links to other systems, and
 * any of them may be absent for a given user.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace SYRATO.AuthenticationClientShared_.DataContracts
{
    [DataContract]
    public class SyratoUser
    {
        [DataMember(Order = 1)]
        public Guid Id { get; set; }

        [DataMember(Order = 2)]
        public string PreName { get; set; }

        [DataMember(Order = 3)]
        public string LastName { get; set; }

        [DataMember(Order = 4)]
        public string Salutation { get; set; }

        [DataMember(Order = 5)]
        public int? VcsUserId { get; set; }

        [DataMember(Order = 6)]
        public Guid? TcsUserId { get; set; }

        [DataMember(Order = 7)]
        public string Username { get; set; }

        [DataMember(Order = 8)]
        public string PasswordHash { get; set; }

        [DataMember(Order = 9)]
        public IEnumerable<int> LicensedProducts { get; set; }

        /// <summary>
        /// Each entry carries only a Guid and an IsGranted flag. It does not carry the permission's
        /// name, path or default.
        /// </summary>
        [DataMember(Order = 10)]
        public IEnumerable<SyratoUserPermission> Permissions { get; set; }

        [DataMember(Order = 11)]
        public Language UserLanguage { get; set; }

        [DataMember(Order = 12)]
        public JpsResourceKey JpsResourceKey { get; set; }

        [DataMember(Order = 13)]
        public Guid? RmaResourceId { get; set; }

        /// <summary>
        /// Group in turn holds a collection of SyratoUser, so instances can nest in both
        /// directions.
        /// </summary>
        [DataMember(Order = 14)]
        public IEnumerable<Group> Groups { get; set; }

        /// <summary>
        /// Holds only Guid ids, not Role objects.
        /// </summary>
        [DataMember(Order = 15)]
        public IEnumerable<Guid> RoleIds { get; set; }
    }
}
