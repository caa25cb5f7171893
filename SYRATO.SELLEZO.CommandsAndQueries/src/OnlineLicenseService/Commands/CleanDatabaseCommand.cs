/*
 * Carries only a LicenseChangeLogInfo, as a read-only serialized member of an ICommand; the
 * command type itself names the requested operation.
 */
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using System.Runtime.Serialization;
using SYRATO.LicensingContracts_;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Commands
{
    [DataContract]
    public class CleanDatabaseCommand : ICommand
    {
        [DataMember]
        public LicenseChangeLogInfo LicenseChangeLogInfo { get; }

        public CleanDatabaseCommand(LicenseChangeLogInfo licenseChangeLogInfo)
        {
            LicenseChangeLogInfo = licenseChangeLogInfo;
        }
    }
}
