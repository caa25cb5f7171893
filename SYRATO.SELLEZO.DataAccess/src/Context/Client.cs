using System;
using System.Collections.Generic;

namespace SYRATO.SELLEZO.DataAccess_.Context
{
    public class Client
    {
        public Client()
        {
        }

        public string MachineName { get; set; }
        public string UserDomainName { get; set; }
        public string UserName { get; set; }
        public string OsName { get; set; }
        public string OsVersion { get; set; }
        public bool? OsIs64BitSystem { get; set; }
        /// <summary>
        /// Non-nullable, so an unset value is DateTime.MinValue, which a SQL datetime column cannot
        /// store.
        /// </summary>
        public DateTime LastRefresh { get; set; }
        public string ConfiguredServerAddress { get; set; }
        public Guid? HardwareId { get; set; }
        public Guid? NetworkId { get; set; }
        public Guid? SecurityId { get; set; }
        public virtual Network Network { get; set; }
        public virtual Security Security { get; set; }
        public virtual Hardware Hardware { get; set; }
        public int NetFrameworkVersion { get; set; }
        public bool? RegAsmPossible { get; set; }

        /// <summary>
        /// Collections start empty, never null, so items can be added to a new Client directly.
        /// </summary>
        public virtual ICollection<Software> Software { get; set; } = new List<Software>();
        public virtual ICollection<TaskEventRecord> TaskEventRecords { get; set; } = new List<TaskEventRecord>();
    }
}
