using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace SYRATO.PCSv2Clients.SharedContracts
{
    /// <summary>
    /// With EnumMember and no Value, each member travels by its name, so renaming one breaks peers
    /// that still use the old name.
    /// </summary>
    [DataContract]
    public enum Kind
    {
        /// <summary>
        /// None is first and so has value 0, the default for an unset Kind.
        /// </summary>
        [EnumMember]
        None,
        [EnumMember]
        Database,
        [EnumMember]
        Service,
        [EnumMember]
        Client
    };

    /// <summary>
    /// Describes entries of ConnectionTypeApplication.
    /// </summary>
    [DataContract]
    public class ConnectionType
    {
        /// <summary>
        /// Corresponds to the ApplicationId column in the ConnectionTypeApplication table.
        /// </summary>
        [DataMember(Order = 1)]
        public int ApplicationId { get; set; }

        /// <summary>
        /// Gets or sets the name of the ConnectionType.
        /// Corresponds to the Name column in the ConnectionType table.
        /// </summary>
        /// <value>
        /// The ConnectionType name.
        /// </value>
        [DataMember(Order = 2)]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the ConnectionType kind (None, Database, Service).
        /// Corresponds to the Kind column in the ConnectionType table.
        /// </summary>
        /// <value>
        /// The ConnectionType kind.
        /// </value>
        [DataMember(Order = 3)]
        public Kind Kind { get; set; }
    }
}
