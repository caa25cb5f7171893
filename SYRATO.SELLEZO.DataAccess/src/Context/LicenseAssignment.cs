using System;

namespace SYRATO.SELLEZO.DataAccess_.Context
{
    public class LicenseAssignment
    {
        public int ProductId { get; set; }
        public Guid UserId { get; set; }

        public virtual User User { get; set; }
    }
}
