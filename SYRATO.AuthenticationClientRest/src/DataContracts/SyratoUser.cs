/*
 * User record returned by the GetUser lookups and nested in Group.Users. A nullable id stays null
 * when the JSON omits it or sends null, and each collection stays null unless the JSON supplies
 * it.
 */
using System;
using System.Collections.Generic;

namespace SYRATO.AuthenticationClientRest.DataContracts
{
    public class SyratoUser
    {
        public Guid Id
        {
            get;
            set;
        }

        public string PreName
        {
            get;
            set;
        }

        public string LastName
        {
            get;
            set;
        }

        public string Salutation
        {
            get;
            set;
        }

        /// <summary>
        /// VcsUserId and TcsUserId are both nullable, so a user can carry either, both or neither;
        /// GetUserByTcsUserId searches by the latter.
        /// </summary>
        public int? VcsUserId
        {
            get;
            set;
        }

        public Guid? TcsUserId
        {
            get;
            set;
        }

        public string Username
        {
            get;
            set;
        }

        public string PasswordHash
        {
            get;
            set;
        }

        public IEnumerable<int> LicensedProducts
        {
            get;
            set;
        }

        public IEnumerable<SyratoUserPermission> Permissions
        {
            get;
            set;
        }

        public Language UserLanguage
        {
            get;
            set;
        }

        public Guid? RmaResourceId
        {
            get;
            set;
        }

        public JpsResourceKey JpsResourceKey
        {
            get;
            set;
        }

        /// <summary>
        /// Groups and Group.Users refer to each other, so the JSON can nest users inside groups
        /// inside users.
        /// </summary>
        public IEnumerable<Group> Groups
        {
            get;
            set;
        }

        /// <summary>
        /// Holds Role.Id values; the roles themselves come from GetRoles.
        /// </summary>
        public IEnumerable<Guid> RoleIds
        {
            get;
            set;
        }
    }
}
