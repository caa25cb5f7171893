/*
 * Network category of a customer system: NotSpecified (0, the default value), Public, Private or
 * Domain.
 */
using System.Runtime.Serialization;

namespace SYRATO.LicensingContracts_
{
    public enum CustomerNetworkCategory
    {
        [EnumMember]
        NotSpecified = 0,

        [EnumMember]
        Public = 1,

        [EnumMember]
        Private = 2,

        [EnumMember]
        Domain = 3
    }
}
