/*
 * Adds host name, host IP and version to the application settings; the base constructor's checks
 * and name truncation run first.
 */
namespace SYRATO.Vb6Foundation.DataContracts.AppLog
{
    public class WriteAppLogParams : AppLogParams
    {
        public WriteAppLogParams(string sqlConnectionString, int applicationId, string appName,
            ApplicationType applicationType, string hostName, string hostIp, string version)
            : base(sqlConnectionString, applicationId, appName, applicationType)
        {
            // These three values are not validated and stay settable after construction, unlike
            // the read-only base values.
            HostName = hostName;
            HostIp = hostIp;
            Version = version;
        }

        public string HostName { get; set; }
        public string HostIp { get; set; }
        public string Version { get; set; }
    }
}
