using System.Runtime.Serialization;

namespace SYRATO.LicensingContracts_
{
    [DataContract]
    public enum KindOfLicense
    {
        [EnumMember]
        unknown,
        [EnumMember]
        full,
        [EnumMember]
        demo,
        [EnumMember]
        test,
        [EnumMember]
        tempLicense,
        [EnumMember]
        productLicense,
        [EnumMember]
        Concurrent
    }
}
