// Stand-in: data contract of the TCS StampService (separate SYRATO product, not in the first commit),
// written from the SELLEZO callers (SYRATO.SELLEZO.ServerApp LicensingController/UserController, SYRATO.SELLEZO.ServerService ServerSvcCore, SYRATO.SELLEZO.TcsServiceClient IDataExport).
using System;
using System.Runtime.Serialization;

namespace SYRATO.TCS.StampService.SharedContracts.DataContracts.DataExport
{
    [DataContract]
    public class TcsUserDto
    {
        [DataMember(Order = 1)]
        public Guid Id { get; set; }
        [DataMember(Order = 2)]
        public string Name { get; set; }
        [DataMember(Order = 3)]
        public string LastName { get; set; }
        [DataMember(Order = 4)]
        public string PreName { get; set; }
        [DataMember(Order = 5)]
        public string Salutation { get; set; }
        [DataMember(Order = 6)]
        public string EmployeeNumber { get; set; }
        [DataMember(Order = 7)]
        public byte[] PasswordHash { get; set; }
        [DataMember(Order = 8)]
        public string YoungestIdCardNumber { get; set; }
    }
}
