using System.Runtime.Serialization;

namespace SYRATO.SELLEZO.SharedContracts_.DataContracts
{
    [DataContract]
    public class SearchCriteriaDto
    {
        [DataMember(Order = 1)]
        public string Name { get; set; }
    }
}
