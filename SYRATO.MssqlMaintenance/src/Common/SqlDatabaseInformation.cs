/*
 * Records one database's recovery model and revision. Create checks the database name and always
 * starts Revision at 1. Json.NET deserialization goes through the private constructor instead and
 * can restore any revision.
 */
using System;
using Newtonsoft.Json;

namespace SYRATO.MssqlMaintenance.Common
{
    public class SqlDatabaseInformation
    {
        /// <summary>
        /// This constructor skips the name check, so a deserialized object can carry a blank
        /// DatabaseName.
        /// </summary>
        [JsonConstructor]
        private SqlDatabaseInformation(string hostname, string instance, string databaseName, int recoveryModel, int revision)
        {
            DatabaseName = databaseName;
            Hostname = hostname;
            Instance = instance;
            RecoveryModel = recoveryModel;
            Revision = revision;
        }

        public static SqlDatabaseInformation Create(string hostname, string instance, string databaseName, int recoveryModel)
        {
            if(String.IsNullOrWhiteSpace(databaseName))
                throw new ArgumentNullException(nameof(databaseName));
            return new SqlDatabaseInformation(hostname, instance, databaseName, recoveryModel, 1);
        }
        public string DatabaseName { get; }
        public string Hostname { get; set; }
        public string Instance { get; }
        public string HostAndInstance
        {
            get
            {
                // This uses the same host/instance join as the backup record: "srv" plus "SQL1"
                // yields "srv/SQL1", and a blank instance yields "srv".
                return Hostname + (String.IsNullOrWhiteSpace(Instance) ? String.Empty : ("/" + Instance));
            }
        }
        public int RecoveryModel { get; }
        public int Revision { get; }
    }
}
