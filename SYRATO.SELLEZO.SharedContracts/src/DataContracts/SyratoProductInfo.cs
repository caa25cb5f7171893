using System.Runtime.Serialization;

namespace SYRATO.SELLEZO.SharedContracts_.DataContracts
{
    [DataContract]
    public class SyratoProductInfo
    {
        [DataMember(Order = 1)]
        public int ApplicationId { get; set; }
        [DataMember(Order = 2)]
        public string ApplicationName { get; set; }
        [DataMember(Order = 3)]
        public string ApplicationExecuteable { get; set; }
        [DataMember(Order = 4)]
        public string ApplicationSetup { get; set; }
        [DataMember(Order = 5)]
        public string ApplicationSetupRegex { get; set; }
    }
}
