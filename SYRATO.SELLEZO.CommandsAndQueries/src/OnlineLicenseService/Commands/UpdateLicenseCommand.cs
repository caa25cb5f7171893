/*
 * Pairs a ProductLicenseInfoDto with LicenseChangeLogInfo in a command implementing
 * ICommandWithReturnValue<ProductLicenseInfoDto>, matching AddLicenseCommand member for member.
 */
using System.Runtime.Serialization;
using SYRATO.LicensingContracts_;
using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Commands
{
    [DataContract]
    public class UpdateLicenseCommand : ICommandWithReturnValue<ProductLicenseInfoDto>
    {
        [DataMember] public ProductLicenseInfoDto ProductLicenseInfoDto { get; }
        /// <summary>
        /// Has a public setter, as in AddLicenseCommand, so the change-log info can be replaced
        /// after construction.
        /// </summary>
        [DataMember] public LicenseChangeLogInfo LicenseChangeLogInfo { get; set; }

        public UpdateLicenseCommand(ProductLicenseInfoDto productLicenseInfoDto, LicenseChangeLogInfo licenseChangeLogInfo)
        {
            ProductLicenseInfoDto = productLicenseInfoDto;
            LicenseChangeLogInfo = licenseChangeLogInfo;
        }
    }
}
