using System;
using System.Collections.Generic;

namespace SYRATO.SELLEZO.DataAccess_.Context
{
    public class JpsResourceKey
    {
        public Guid Id { get; set; } = Guid.NewGuid();
        public int CompanyId { get; set; }
        public int ResourceId { get; set; }

        public virtual ICollection<User> User { get; set; } = new List<User>();
    }
}
