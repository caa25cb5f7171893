/*
 * Command message holding one ProductLicenseInfoDto, built only through the static Create factory.
 */
using SYRATO.LicensingContracts_;
using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Commands
{
    public class ValidateLicenseCommand : ICommand
    {
        public ProductLicenseInfoDto ProductLicenseInfoDto { get; }

        /// <summary>
        /// Private, so code outside the class must call Create; the argument is stored without a
        /// null check.
        /// </summary>
        private ValidateLicenseCommand(ProductLicenseInfoDto productLicenseInfo)
        {
            ProductLicenseInfoDto = productLicenseInfo;
        }

        public static ValidateLicenseCommand Create(ProductLicenseInfoDto productLicenseInfo)
        {
            return new ValidateLicenseCommand(productLicenseInfo);
        }
    }
}
