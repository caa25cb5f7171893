using System.Runtime.Serialization;

namespace SYRATO.PCSv2Clients.SharedContracts
{
    /// <summary>
    /// Describes entries of ApplicationProduct Table
    /// </summary>
    [DataContract]
    public class Product
    {
        /// <summary>
        /// Explicit Order values fix the element sequence on the wire, and element names follow the
        /// property names, so reordering or renaming must change on both sides together.
        /// </summary>
        [DataMember(Order = 1)]
        public int ApplicationId { get; set; }

        [DataMember(Order = 2)]
        public string ApplicationName { get; set; }

        [DataMember(Order = 3)]
        public string ApplicationExecuteable { get; set; }

        [DataMember(Order = 4)]
        public string ApplicationSetup { get; set; }

        /// <summary>
        /// Gets or sets a regular expression used during the automated build process
        /// to reduce the number of auto generated application setup files.
        /// This expression must NOT inlclude a named chunk as they are used
        /// to create the correct file name.
        /// </summary>
        /// <value>
        /// The regular expression.
        /// </value>
        [DataMember(Order = 5)]
        public string ApplicationSetupRegex { get; set; }
    }
}
