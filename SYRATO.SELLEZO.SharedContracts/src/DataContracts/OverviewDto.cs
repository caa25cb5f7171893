using System.Runtime.Serialization;

namespace SYRATO.SELLEZO.SharedContracts_.DataContracts
{
    [DataContract]
    public class OverviewDto
    {
        [DataMember(Order = 1)]
        public int UpdatesCount { get; set; }
        [DataMember(Order = 2)]
        public int ClientsCount { get; set; }
        [DataMember(Order = 3)]
        public int RolesCount { get; set; }
        [DataMember(Order = 4)]
        public int UsersCount { get; set; }
    }
}
