using System;

namespace SYRATO.SELLEZO.DataAccess_.Context
{
    public class License2User
    {
        public Guid Id { get; set; } = Guid.NewGuid();
        public string Condition { get; set; }
        public Guid LicenseRestrictionReferenceId { get; set; }
    }
}
