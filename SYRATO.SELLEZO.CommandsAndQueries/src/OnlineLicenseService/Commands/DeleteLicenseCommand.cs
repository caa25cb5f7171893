/*
 * Pairs a ProductLicenseInfoDto with LicenseChangeLogInfo in a command implementing
 * ICommandWithReturnValue<ProductLicenseInfoDto>, the same shape as the add and update license
 * commands.
 */
using System.Runtime.Serialization;
using SYRATO.LicensingContracts_;
using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Commands
{
    [DataContract]
    public class DeleteLicenseCommand : ICommandWithReturnValue<ProductLicenseInfoDto>
    {
        [DataMember] public ProductLicenseInfoDto ProductLicenseInfoDto { get; }
        /// <summary>
        /// Getter-only here, whereas AddLicenseCommand and UpdateLicenseCommand give this property
        /// a public setter.
        /// </summary>
        [DataMember] public LicenseChangeLogInfo LicenseChangeLogInfo { get; }

        public DeleteLicenseCommand(ProductLicenseInfoDto productLicenseInfoDto, LicenseChangeLogInfo licenseChangeLogInfo)
        {
            ProductLicenseInfoDto = productLicenseInfoDto;
            LicenseChangeLogInfo = licenseChangeLogInfo;
        }
    }
}
