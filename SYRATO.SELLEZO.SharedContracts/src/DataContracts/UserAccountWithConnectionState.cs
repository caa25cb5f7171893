using System.Runtime.Serialization;

namespace SYRATO.SELLEZO.SharedContracts_.DataContracts
{
    [DataContract]
    public class UserAccountWithConnectionState
    {
        [DataMember(Order = 1)]
        public string UserAccount { get; set; }
        [DataMember(Order = 2)]
        public string ConnectionState { get; set; }
    }
}
