/*
 * Describes one release record: a name, a Version, separate Major, Minor, Build and Revision
 * integers, and three nullable dates that stay null unless set.
 */
using System;

namespace SYRATO.SELLEZO.SharedContracts_.DataContracts {
    public class SqlSystemrelease {
        public string Name { get; set; }
        public Version FullVersionNumber { get; set; }
        public DateTime? SyratoFreigabe { get; set; }
        public DateTime? SyratoEndeSupport { get; set; }
        public DateTime? SyratoEndeNeuinstallation { get; set; }
        public int Major { get; set; }
        public int Minor { get; set; }
        public int Build { get; set; }
        public int Revision { get; set; }
    }
}
