/*
 * Adds an IsDefault flag that only the constructor or deserialization sets. Unknown is one shared
 * instance whose inherited setters are public, so changing it affects every user.
 */
using System.Runtime.Serialization;

namespace SYRATO.ConnectionInfoServiceShared.DataContracts
{
    [DataContract]
    public class ConnectionInfo : ConnectionBase
    {
        [DataMember(Order = 1)]
        public bool IsDefault { get; private set; }

        public ConnectionInfo()
        {
        }

        public ConnectionInfo(string name, int applicationId, string connectionString, bool setAsDefault)
            : base(name, applicationId, connectionString)
        {
            IsDefault = setAsDefault;
        }

        public static readonly ConnectionInfo Unknown = new ConnectionInfo("Unknown", 0, string.Empty, false);
    }
}
