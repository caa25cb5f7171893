using System;
using System.Collections.Generic;

namespace SYRATO.SELLEZO.DataAccess_.Context
{
    public class Network
    {
        public Guid NetworkId { get; set; } = Guid.NewGuid();
        public string IpAddress { get; set; }
        public string MacAddress { get; set; }

        public virtual ICollection<NetworkInfo> NetworkList { get; set; } = new List<NetworkInfo>();
    }
}
