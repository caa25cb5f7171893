/*
 * Query typed to return one RegistrationDto, carrying an AdditionalCustomerPerRegistrationDto as
 * its whole input.
 */
using SYRATO.LicensingContracts_;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Queries
{
    public class GetRegistrationByOsaSellezoIdAndCustomerNumberQuery : IQuery<RegistrationDto>
    {
        /// <summary>
        /// Get-only; the constructor keeps the passed reference without a null check.
        /// </summary>
        public AdditionalCustomerPerRegistrationDto AdditionalCustomerInfo { get; }

        public GetRegistrationByOsaSellezoIdAndCustomerNumberQuery(AdditionalCustomerPerRegistrationDto additionalCustomerInfo)
        {
            AdditionalCustomerInfo = additionalCustomerInfo;
        }
    }
}
