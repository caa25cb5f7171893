using System;

namespace SYRATO.SELLEZO.DataAccess_.Context
{
    public class NetworkInfo
    {
        public Guid NetworkInfoId { get; set; } = Guid.NewGuid();
        public Guid NetworkId { get; set; }
        public string NetworkName { get; set; }
        public int Category { get; set; }
    }
}
