using System.Runtime.Serialization;

namespace SYRATO.SELLEZO.SharedContracts_.DataContracts
{
    [DataContract]
    public class LanguageForTranslation
    {
        [DataMember(Order = 1)]
        public string LanguageCode { get; set; }
    }
}
