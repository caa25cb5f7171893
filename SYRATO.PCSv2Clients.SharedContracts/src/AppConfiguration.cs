using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace SYRATO.PCSv2Clients.SharedContracts
{
    /// <summary>
    /// Contract to transfer a configuration from server to client and vice versa.
    /// It contains the required information to create appropiate entities
    ///  in Entity Framework databases.
    /// </summary>
    [DataContract]
    public class AppConfiguration
    {
        /// <summary>
        /// Corresponds to the ApplicationId column in the ApplicationConfiguration table.
        /// </summary>
        [DataMember(Order = 1)]
        public int AppId { get; set; }

        /// <summary>
        /// Gets or sets the name of the application.
        /// </summary>
        /// <value>
        /// The name of the application.
        /// </value>
        [DataMember(Order = 2)]
        public string AppName { get; set; }

        /// <summary>
        /// Gets or sets the application output version. This is the ProductVersion and FileVersion
        /// of the generated assemblies. This property allows the server to store multiple versions.
        /// </summary>
        [DataMember(Order = 3)]
        public string AppVersion { get; set; }

        /// <summary>
        /// Holds the configuration as serialized JSON which could then be
        /// Deserialized by the receiver.
        /// </summary>
        /// <value>
        /// The configuration JSON string.
        /// </value>
        [DataMember(Order = 4)]
        public string Config { get; set; }
    }
}
