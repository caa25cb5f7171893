/*
 * Pairs a ChangeEndDateForAllLicensesOfRegistrationDto with LicenseChangeLogInfo in a
 * data-contract ICommand; both properties are getter-only, so the constructor fixes them.
 */
using System.Runtime.Serialization;
using SYRATO.LicensingContracts_;
using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Commands
{
    [DataContract]
    public class ChangeEndDateForAllLicensesOfRegistrationCommand : ICommand
    {
        /// <summary>
        /// Takes the DTO first and the change-log info second; neither is checked, and both are
        /// stored exactly as passed.
        /// </summary>
        public ChangeEndDateForAllLicensesOfRegistrationCommand(ChangeEndDateForAllLicensesOfRegistrationDto changeEndDateForAllLicensesOfRegistrationDto, LicenseChangeLogInfo licenseChangeLogInfo)
        {
            ChangeEndDateForAllLicensesOfRegistrationDto = changeEndDateForAllLicensesOfRegistrationDto;
            LicenseChangeLogInfo = licenseChangeLogInfo;
        }

        [DataMember]
        public ChangeEndDateForAllLicensesOfRegistrationDto ChangeEndDateForAllLicensesOfRegistrationDto { get; }

        [DataMember]
        public LicenseChangeLogInfo LicenseChangeLogInfo { get; }
    }
}
