/*
 * Describes one database backup request. Create rejects a blank database name before building the
 * object, while Json.NET builds it through the private constructor. HostAndInstance joins the host
 * with an optional instance.
 */
using System;
using Newtonsoft.Json;

namespace SYRATO.MssqlMaintenance.Common
{
    public class SqlBackupInformation
    {
        /// <summary>
        /// Json.NET calls this private constructor when deserializing, so JSON input skips the
        /// database-name check in Create.
        /// </summary>
        [JsonConstructor]
        private SqlBackupInformation(string hostname, string instance, string databaseName, bool makeFullBackup)
        {
            DatabaseName = databaseName;
            Hostname = hostname;
            Instance = instance;
            MakeFullBackup = makeFullBackup;
        }

        public static SqlBackupInformation Create(string hostname, string instance, string databaseName,
            bool makeFullBackup)
        {
            if(String.IsNullOrWhiteSpace(databaseName))
                throw new ArgumentNullException(nameof(databaseName));
            return new SqlBackupInformation(hostname, instance, databaseName, makeFullBackup);
        }
        public string DatabaseName { get; }
        public string Hostname { get; set; }
        public string Instance { get; }
        public string HostAndInstance
        {
            get
            {
                // For example, host "srv" with instance "SQL1" gives "srv/SQL1", and a null, empty
                // or whitespace instance gives just "srv".
                return Hostname + (String.IsNullOrWhiteSpace(Instance) ? String.Empty : ("/" + Instance));
            }
        }
        public bool MakeFullBackup { get; }
    }
}
