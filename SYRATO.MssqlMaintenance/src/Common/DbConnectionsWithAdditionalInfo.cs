/*
 * Holds one database connection string together with facts gathered about its server: machine and
 * DNS host names, the server part and instance from the data source, the database, sysadmin
 * rights, default flag, application id, and whether the DNS and connection checks succeeded. Every
 * value is set once by the constructor and read-only afterwards, except DnsHostname. Instance and
 * database are stored upper-cased, so a null instance or database makes the constructor throw.
 */
namespace SYRATO.MssqlMaintenance.Common
{
    public class DbConnectionsWithAdditionalInfo
    {
        public DbConnectionsWithAdditionalInfo(string connectionString, string hostname, string dnsHostname,
            string serverIpOrName, string instance, string database,
            bool connectionWithSysAdminPriviledges, bool markedAsDefault, int applicationId, bool dnsResolved,
            bool connectionSuccesful)
        {
            this.ConnectionString = connectionString;
            this.Hostname = hostname;
            this.DnsHostname = dnsHostname;
            // Upper-casing means later comparisons and keys see "DEV" for an input of "dev";
            // ToUpper on a null argument throws NullReferenceException, so callers pass
            // string.Empty when there is no named instance.
            this.Instance = instance.ToUpper();
            this.Database = database.ToUpper();
            this.ConnectionWithSysAdminPriviledges = connectionWithSysAdminPriviledges;
            this.Default = markedAsDefault;
            this.ApplicationId = applicationId;
            this.DnsResolved = dnsResolved;
            this.ConnectionSuccesful = connectionSuccesful;
            this.ServerIpOrName = serverIpOrName;
        }

        public string ConnectionString { get; }
        public string Hostname { get; }
        /// <summary>
        /// The only property with a setter, so the DNS name can be replaced after construction
        /// while every other value stays fixed.
        /// </summary>
        public string DnsHostname { get; set; }
        public string ServerIpOrName { get; }
        public string Instance { get; }
        public string Database { get; }
        public bool ConnectionWithSysAdminPriviledges { get; }
        public bool Default { get; }
        public int ApplicationId { get; }
        public bool DnsResolved { get; }
        public bool ConnectionSuccesful { get; }

        /// <summary>
        /// Joins with a forward slash and leaves the slash out for a blank instance: Hostname
        /// "SQL01" with Instance "DEV" gives "SQL01/DEV", and with Instance "" gives just "SQL01".
        /// </summary>
        public string HostAndInstance =>
            this.Hostname + (string.IsNullOrWhiteSpace(this.Instance) ? string.Empty : "/" + this.Instance);

        /// <summary>
        /// Same rule as HostAndInstance but starting from the DNS name, for example
        /// "sql01.corp.local/DEV".
        /// </summary>
        public string DnsHostAndInstance => this.DnsHostname +
                                            (string.IsNullOrWhiteSpace(this.Instance) ? string.Empty : "/" + this.Instance);
    }
}
