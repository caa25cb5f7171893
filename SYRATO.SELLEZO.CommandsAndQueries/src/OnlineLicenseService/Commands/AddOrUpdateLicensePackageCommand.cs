/*
 * Wraps a LicensePackageDto in a data-contract ICommand; the private setter means only this class,
 * not callers, can reassign the value after construction.
 */
using System.Runtime.Serialization;
using SYRATO.LicensingContracts_;
using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Commands
{
    [DataContract]
    public class AddOrUpdateLicensePackageCommand : ICommand
    {
        [DataMember]
        public LicensePackageDto LicensePackageDto { get; private set; }

        public AddOrUpdateLicensePackageCommand(LicensePackageDto licensePackageDto)
        {
            LicensePackageDto = licensePackageDto;
        }
    }
}
