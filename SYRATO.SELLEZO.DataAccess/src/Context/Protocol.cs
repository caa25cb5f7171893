using System;

namespace SYRATO.SELLEZO.DataAccess_.Context
{
    public class Protocol
    {
        public Guid Id { get; set; } = Guid.NewGuid();
        public string MachineName { get; set; }
        public string Action { get; set; }
        public string Arguments { get; set; }
        public int? ExitCode { get; set; }
        public string ProcessName { get; set; }
        public DateTime? TimeStamp { get; set; }
        public int Status { get; set; }
    }
}
