using System.Collections.Generic;
using System.Runtime.Serialization;

namespace SYRATO.SELLEZO.SharedContracts_.DataContracts
{
    [DataContract]
    public class CustomerInstallReportData
    {
        [DataMember(Order = 1)]
        public OsaSellezoDto OsaSellezoDto { get; set; }
        [DataMember(Order = 2)]
        public IEnumerable<InstallReportData> InstallReports { get; set; }
    }
}
