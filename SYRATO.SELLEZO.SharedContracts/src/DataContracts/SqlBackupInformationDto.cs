using System.Runtime.Serialization;

namespace SYRATO.SELLEZO.SharedContracts_.DataContracts
{
    [DataContract]
    public class SqlBackupInformationDto
    {
        [DataMember(Order = 1)]
        public string Hostname { get; set; }
        [DataMember(Order = 2)]
        public string Instance { get; set; }
        [DataMember(Order = 3)]
        public string DatabaseName { get; set; }
        [DataMember(Order = 4)]
        public bool MakeFullBackup { get; set; }

        /// <summary>
        /// "host/instance", or only the host when the instance is blank.
        /// </summary>
        public string HostAndInstance => Hostname + (string.IsNullOrWhiteSpace(Instance) ? string.Empty : "/" + Instance);
    }
}
