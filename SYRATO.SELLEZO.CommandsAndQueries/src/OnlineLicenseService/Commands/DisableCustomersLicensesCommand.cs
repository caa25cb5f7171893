/*
 * Carries a target OsaSellezoDto, LicenseChangeLogInfo and a boolean flag as three read-only
 * serialized members of one ICommand.
 */
using System.Runtime.Serialization;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using SYRATO.LicensingContracts_;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Commands
{
    [DataContract]
    public class DisableCustomersLicensesCommand : ICommand
    {
        [DataMember]
        public OsaSellezoDto TargetOsaSellezoDto { get; }

        [DataMember]
        public LicenseChangeLogInfo LicenseChangeLogInfo { get; }

        /// <summary>
        /// Passed as the third constructor argument; the two reference values are stored without
        /// checks, and this flag is kept as given.
        /// </summary>
        [DataMember]
        public bool DeleteDateRestrictedLicenses { get; }

        public DisableCustomersLicensesCommand(OsaSellezoDto targetOsaSellezoDto, LicenseChangeLogInfo licenseChangeLogInfo, bool deleteDateRestrictedLicenses)
        {
            TargetOsaSellezoDto = targetOsaSellezoDto;
            LicenseChangeLogInfo = licenseChangeLogInfo;
            DeleteDateRestrictedLicenses = deleteDateRestrictedLicenses;
        }
    }
}
