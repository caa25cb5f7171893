/*
 * Query typed to return an AdditionalCustomerPerRegistrationDto, keyed by an integer AddressId
 * fixed at construction.
 */
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Queries
{
    public class GetAdditionalCustomerInfoByAddressIdQuery : IQuery<AdditionalCustomerPerRegistrationDto>
    {
        /// <summary>
        /// No range check is applied, so any int value is accepted.
        /// </summary>
        public int AddressId { get; }

        public GetAdditionalCustomerInfoByAddressIdQuery(int addressId)
        {
            AddressId = addressId;
        }
    }
}
