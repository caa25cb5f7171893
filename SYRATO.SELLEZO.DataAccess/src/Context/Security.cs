using System;
using System.Collections.Generic;

namespace SYRATO.SELLEZO.DataAccess_.Context
{
    public class Security
    {
        public Guid SecurityId { get; set; } = Guid.NewGuid();
        public bool IsFirewallEnabled { get; set; }

        public virtual ICollection<Firewall> ThirdPartyFirewalls { get; set; } = new List<Firewall>();
        public virtual ICollection<AntivirusSoftware> AntivirusSoftware { get; set; } = new List<AntivirusSoftware>();
    }
}
