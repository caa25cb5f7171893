using System;

namespace SYRATO.SELLEZO.DataAccess_.Context
{
    public class Firewall
    {
        public Guid FirewallId { get; set; } = Guid.NewGuid();
        public Guid SecurityId { get; set; }
        public string FirewallName { get; set; }
        public bool IsEnabled { get; set; }
    }
}
