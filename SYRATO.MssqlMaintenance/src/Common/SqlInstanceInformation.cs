/*
 * Holds the connection strings, database names and application id for one SQL Server host and
 * instance. The public constructor sets everything in one step and does not check any input.
 */
using System;
using System.Collections.Generic;

namespace SYRATO.MssqlMaintenance.Common
{
    public class SqlInstanceInformation
    {
        public SqlInstanceInformation(string hostname, string instance, string sysAdminConnectionToHost, string defaultConnectionToHost, List<string> databases, List<string> connectionStrings, int applicationId)
        {
            Hostname = hostname;
            Instance = instance;
            SysAdminConnectionToHost = sysAdminConnectionToHost;
            DefaultConnectionToHost = defaultConnectionToHost;
            // The lists are stored by reference, so later changes the caller makes to them show
            // through Databases and ConnectionStrings.
            Databases = databases;
            ConnectionStrings = connectionStrings;
            ApplicationId = applicationId;
        }

        public string Hostname { get; }
        public string Instance { get; }
        public string SysAdminConnectionToHost { get; }
        public string DefaultConnectionToHost { get; }
        public List<string> Databases { get; }
        public List<string> ConnectionStrings { get; }

        public string HostAndInstance
        {
            get
            {
                // A whitespace-only instance counts as absent, so the result is the host name
                // alone.
                return Hostname + (String.IsNullOrWhiteSpace(Instance) ? String.Empty : ("/" + Instance));
            }
        }
        public int ApplicationId { get; }
    }
}
