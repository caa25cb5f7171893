/*
 * Pairs an RmaResourceId with a full name; returned by GetRmaResourceInfosByRmaResourceIds.
 */
using System;

namespace SYRATO.AuthenticationClientRest.DataContracts
{
    public class RmaResourceInfo
    {
        public Guid RmaResourceId
        {
            get;
            set;
        }

        public string FullName
        {
            get;
            set;
        }
    }
}
