/*
 * Carries a batch of product license DTOs together with change-log information as one CQRS
 * command. The constructor stores both references as given, without checking them for null or
 * emptiness.
 */
using System.Collections.Generic;
using SYRATO.LicensingContracts_;
using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.CommandsAndQueries_.LicensingApp.Commands
{
    public class AddLicensesCommand : ICommand
    {
        public IEnumerable<ProductLicenseInfoDto> ProductLicenseInfoDtos { get; }
        /// <summary>
        /// Unlike ProductLicenseInfoDtos, this property has a public setter, so callers can replace
        /// it after construction.
        /// </summary>
        public LicenseChangeLogInfo LicenseChangeLogInfo { get; set; }

        public AddLicensesCommand(IEnumerable<ProductLicenseInfoDto> productLicenseInfoDtos, 
                                    LicenseChangeLogInfo licenseChangeLogInfo)
        {
            ProductLicenseInfoDtos = productLicenseInfoDtos;
            LicenseChangeLogInfo = licenseChangeLogInfo;
        }
    }
}
