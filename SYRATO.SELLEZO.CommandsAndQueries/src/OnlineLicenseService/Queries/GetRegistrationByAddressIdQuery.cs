/*
 * Query typed to return one RegistrationDto, keyed by an integer AddressId; no range check is
 * applied.
 */
using SYRATO.LicensingContracts_;
using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Queries
{
    public class GetRegistrationByAddressIdQuery : IQuery<RegistrationDto>
    {
        public int AddressId { get; }

        public GetRegistrationByAddressIdQuery(int addressId)
        {
            AddressId = addressId;
        }
    }
}
