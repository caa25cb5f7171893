/*
 * Lookup result that pairs a Guid resource id with a full name.
 */
using System;

namespace SYRATO.AuthenticationClientShared_.DataContracts
{
    public class RmaResourceInfo
    {
        public Guid RmaResourceId { get; set; }
        public string FullName { get; set; }
    }
}
