using System.Collections.Generic;
using System.Runtime.Serialization;

namespace SYRATO.SELLEZO.SharedContracts_.DataContracts
{
    [DataContract]
    public class LanguageInfo
    {
        [DataMember(Order = 1)]
        public List<Language> AllSupportedLanguages { get; set; }
        [DataMember(Order = 2)]
        public List<string> LanguageCodesOfDefaultLanguages { get; set; }
    }
}
