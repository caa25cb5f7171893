/*
 * Settable data holder for an installation: version and database size as strings, nullable backup
 * and consistency check dates, counts, archive and report paths, and sales figures.
 */
using System;

namespace SYRATO.LicensingContracts_
{
    public class VxsInfos
    {
        public string VxsVersion { get; set; }
        public string DbSize { get; set; }
        /// <summary>
        /// Initialized on construction, so it is not null unless a caller assigns null.
        /// </summary>
        public SqlServerVersionInfos VxsServer { get; set; } = new SqlServerVersionInfos();
        public DateTime? LastBackup { get; set; }
        public DateTime? LastConsistencyCheck { get; set; }
        public int CompanyCont { get; set; }
        public int ActiveTcsEmployees { get; set; }
        public string ArchivePath { get; set; }
        public string ReportPath { get; set; }
        public int Sales { get; set; }
        public int SalesMonths { get; set; }
    }
}
