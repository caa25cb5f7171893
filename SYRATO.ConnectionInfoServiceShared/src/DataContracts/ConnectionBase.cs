/*
 * Data contract carrying a named connection string and the numeric application id it belongs to,
 * serialized in the given member order. Clone returns a shallow copy of the same runtime type, so
 * cloning a ConnectionInfo keeps IsDefault.
 */
using System;
using System.Runtime.Serialization;

namespace SYRATO.ConnectionInfoServiceShared.DataContracts
{
    [DataContract]
    public class ConnectionBase
    {
        [DataMember(Order = 1)]
        public string Name { get; set; }

        [DataMember(Order = 2)]
        public int ApplicationId { get; set; }

        [DataMember(Order = 3)]
        public string ConnectionString { get; set; }

        public ConnectionBase(string name, int applicationId, string connectionString)
        {
            Name = name;
            ApplicationId = applicationId;
            ConnectionString = connectionString;
        }

        public ConnectionBase()
        {
        }

        public ConnectionBase Clone()
        {
            return (ConnectionBase) MemberwiseClone();
        }
    }
}
