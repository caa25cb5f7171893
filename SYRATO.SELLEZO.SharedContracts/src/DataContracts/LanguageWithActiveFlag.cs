using System.Runtime.Serialization;

namespace SYRATO.SELLEZO.SharedContracts_.DataContracts
{
    [DataContract]
    public class LanguageWithActiveFlag
    {
        [DataMember(Order = 1)]
        public Language Language { get; set; }
        [DataMember(Order = 2)]
        public bool IsActive { get; set; }
    }
}
