/*
 * Grant state of one entry in SyratoUser.Permissions: an Id and whether it is granted.
 */
using System;

namespace SYRATO.AuthenticationClientRest.DataContracts
{
    public class SyratoUserPermission
    {
        public Guid Id
        {
            get;
            set;
        }

        public bool IsGranted
        {
            get;
            set;
        }
    }
}
