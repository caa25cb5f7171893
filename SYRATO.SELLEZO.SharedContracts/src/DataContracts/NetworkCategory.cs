using System.Runtime.Serialization;

namespace SYRATO.SELLEZO.SharedContracts_.DataContracts
{
    /// <summary>
    /// The client reports NotDefined/Authenticated, the web app shows Unknown/Domain: the same two values under two names.
    /// </summary>
    [DataContract]
    public enum NetworkCategory
    {
        [EnumMember]
        Unknown = 0,
        [EnumMember]
        Public = 1,
        [EnumMember]
        Private = 2,
        [EnumMember]
        Domain = 3,
        NotDefined = Unknown,
        Authenticated = Domain
    }
}
