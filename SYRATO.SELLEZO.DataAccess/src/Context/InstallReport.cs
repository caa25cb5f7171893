using System;

namespace SYRATO.SELLEZO.DataAccess_.Context
{
    public class InstallReport
    {
        public Guid Id { get; set; } = Guid.NewGuid();
        public string MachineName { get; set; }
        public DateTime ReportDate { get; set; }
        public DateTime? TransmissionDate { get; set; }
        public DateTime? InstallationDate { get; set; }
        public string KindOfOperation { get; set; }
        public string ProductName { get; set; }
        public string Version { get; set; }
        public string Publisher { get; set; }
    }
}
