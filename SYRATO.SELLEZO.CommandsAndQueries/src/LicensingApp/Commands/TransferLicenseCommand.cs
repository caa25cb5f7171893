/*
 * CQRS command that bundles a license package, an OsaSellezoDto and change-log information behind
 * get-only properties. The constructor stores each reference unchecked, so null arguments pass
 * straight through to whatever handles the command.
 */
using SYRATO.LicensingContracts_;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.SELLEZO.CommandsAndQueries_.LicensingApp.Commands
{
    public class TransferLicenseCommand : ICommand
    {
        /// <summary>
        /// The parameters come in the order package, OsaSellezoDto, change log, which differs from
        /// the property declaration order below, so callers must follow this signature.
        /// </summary>
        public TransferLicenseCommand(LicensePackageDto licensePackageDto,
                                    OsaSellezoDto osaSellezoDto,
                                    LicenseChangeLogInfo licenseChangeLogInfo)
        {
            LicensePackageDto = licensePackageDto;
            OsaSellezoDto = osaSellezoDto;
            LicenseChangeLogInfo = licenseChangeLogInfo;
        }

        public OsaSellezoDto OsaSellezoDto { get; }
        public LicenseChangeLogInfo LicenseChangeLogInfo { get; }
        public LicensePackageDto LicensePackageDto { get; }
    }
}
