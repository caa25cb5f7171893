using System;

namespace SYRATO.SELLEZO.SharedContracts_.DataContracts {
    /// <summary>
    /// The Syrato dates are nullable and stay null when no release record matched this server.
    /// Count is a plain integer with no range enforced here.
    /// </summary>
    public class SqlServerInfo {
        public string ProductLevel { get; set; }
        public int Major { get; set; }
        public int Minor { get; set; }
        public int Build { get; set; }
        public int Revision { get; set; }
        public string ProductName { get; set; }
        public string Edition { get; set; }
        public string Version { get; set; }
        public int Count { get; set; }
        public DateTime? SyratoFreigabe { get; set; }
        public DateTime? SyratoEndeSupport { get; set; }
        public DateTime? SyratoEndeNeuinstallation { get; set; }
    }
}
