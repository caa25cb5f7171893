using System;
using System.Collections.Generic;

namespace SYRATO.SELLEZO.DataAccess_.Context
{
    public class LicenseRestriction
    {
        public Guid Id { get; set; } = Guid.NewGuid();
        public int LicenseId { get; set; }
        public bool Restricted { get; set; }

        public virtual ICollection<License2User> License2User { get; set; } = new List<License2User>();
    }
}
