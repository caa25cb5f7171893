using System.Runtime.Serialization;

namespace SYRATO.LicensingContracts_
{
    [DataContract]
    public enum KindOfLicense
    {
        [EnumMember]
        Concurrent
    }
}
