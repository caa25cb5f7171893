using System;
using System.Collections.Generic;

namespace SYRATO.SELLEZO.DataAccess_.Context
{
    public class Software
    {
        public Guid Id { get; set; } = Guid.NewGuid();
        public string Name { get; set; }
        public string Version { get; set; }
        public string Publisher { get; set; }
        public DateTime? InstallationDate { get; set; }
        public string InstallLocation { get; set; }

        public virtual ICollection<Client> Clients { get; set; } = new List<Client>();
    }
}
