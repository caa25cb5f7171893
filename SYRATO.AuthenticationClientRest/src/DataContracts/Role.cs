using System;

namespace SYRATO.AuthenticationClientRest.DataContracts
{
    /// <summary>
    /// Only Id and Name are carried. The Id is the value listed in SyratoUser.RoleIds.
    /// </summary>
    public class Role
    {
        public Guid Id
        {
            get;
            set;
        }

        public string Name
        {
            get;
            set;
        }
    }
}
