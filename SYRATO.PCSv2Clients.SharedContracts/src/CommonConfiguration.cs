using System.Runtime.Serialization;

namespace SYRATO.PCSv2Clients.SharedContracts
{
    /// <summary>
    /// Contract to transfer a common configuration from server to client and vice versa.
    /// </summary>
    [DataContract]
    public class CommonConfiguration
    {
        /// <summary>
        /// Gets or sets the name of the configuration.
        /// This name is an identifier for an application to retrieve the correct fragment.
        /// </summary>
        [DataMember(Order = 1)]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the configuration as serialized JSON string.
        /// </summary>
        [DataMember(Order = 2)]
        public string Config { get; set; }
    }
}
