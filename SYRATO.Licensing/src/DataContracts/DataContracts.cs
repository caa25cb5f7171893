/*
 * Plain property-bag types with no logic: public shapes for an add-licenses result, a license
 * description with or without per-user restrictions, and an internal stored license record with
 * audit fields and an ordering position.
 */
using System;
using System.Collections.Generic;

namespace SYRATO.Licensing.DataContracts
{
    public class AddLicensesResult
    {
        /// <summary>
        /// Starts out null, since nothing initializes it; callers assign a list before adding
        /// entries.
        /// </summary>
        public List<string> InvalidLicenses { get; set; }
        public int AddedLicenses { get; set; }
    }

    public class LicenseInfo
    {
        public DefLicenseType LicenseType { get; set; }
        public DefLicenseKind LicenseKind { get; set; }
        public int Count { get; set; }
        public int LicenseId { get; set; }
        public int ValidUntil { get; set; }
        public bool LicenseKeyValid { get; set; }
        public DateTime ValidStart { get; set; }
    }

    public class LicenseInfoWithUserRestriction
    {
        public DefLicenseType LicenseType { get; set; }
        public int Count { get; set; }
        public int LicenseId { get; set; }
        public int ValidUntil { get; set; }
        public List<UserRestriction> UserRestrictions { get; set; }
        public DateTime ValidStart { get; set; }
        public string Note { get; set; }
    }

    public class UserRestriction
    {
        public string UserName { get; set; }
        public bool Restricted { get; set; }
        public bool Exclusive { get; set; }
    }

    internal class SyratoSystemLicenses
    {
        public string ChangeBy { get; set; }
        public DateTime ChangeDate { get; set; }
        public string CreateBy { get; set; }
        public DateTime CreateDate { get; set; }
        public Guid Id { get; set; }
        /// <summary>
        /// Nullable here, unlike the plain int LicenseId of LicenseInfo, so a stored record may
        /// carry a key with no id set; Id is the Guid key of the record.
        /// </summary>
        public int? LicenseId { get; set; }
        public string LicenseKey { get; set; }
        public int DbOrderPosition { get; set; }
    }
}
