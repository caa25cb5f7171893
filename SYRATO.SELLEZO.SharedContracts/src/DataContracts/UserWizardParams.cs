using System;
using System.Runtime.Serialization;

namespace SYRATO.SELLEZO.SharedContracts_.DataContracts
{
    [DataContract]
    public class UserWizardParams
    {
        [DataMember(Order = 1)]
        public int SourceEmployeeId { get; set; }
        [DataMember(Order = 2)]
        public string DisplayName { get; set; }
        [DataMember(Order = 3)]
        public string Email { get; set; }
        [DataMember(Order = 4)]
        public string Phone { get; set; }
        [DataMember(Order = 5)]
        public string UserName { get; set; }
        [DataMember(Order = 6)]
        public Guid? LinkToTcsEmployee { get; set; }
    }
}
