/*
 * Defines the tag that selects which admin action a bulk-import entry performs, and the release
 * levels that rate how finished and tested a product release is.
 */
using System.ComponentModel;
using System.Runtime.Serialization;

namespace SYRATO.VvwApiClients.Contracts.DataContracts
{
    public enum KindOfOperation
    {
        /// <summary>
        /// Holds the value 0, so an operation whose kind is never set reads as Undefined.
        /// </summary>
        Undefined,
        AddSoftware,
        AddSoftwareRelease,
        AddProductRelease,
        ChangeReleaseDate,
        AddDependency,
        RemoveDependency,
        AddFileIds,
        RemoveFileIds,
        ChangeReleaseInfo,
    }
    
    public enum ReleaseLevel
    {
        /// <summary>
        /// Explicit numbers 0 to 6 keep each level's integer value stable if members are reordered;
        /// EnumMember exposes each to data-contract serialization, and Description holds a German
        /// display label.
        /// </summary>
        [EnumMember]
        [Description("Unbekannt")]
        NotSpecified = 0,

        [EnumMember]
        [Description("Zurückgewiesen")]
        Rejected = 1,

        [EnumMember]
        [Description("Entwicklung")]
        Development = 2,

        [EnumMember]
        [Description("Test")]
        Testing = 3,

        [EnumMember]
        [Description("Pilotkunden")]
        GuineaPigs = 4,

        [EnumMember]
        [Description("Kunden")]
        Customer = 5,

        [EnumMember]
        [Description("Stabil")]
        Stable = 6,
    }
}
