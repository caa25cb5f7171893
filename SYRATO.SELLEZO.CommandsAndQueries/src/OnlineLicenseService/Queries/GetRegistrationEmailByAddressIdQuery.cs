/*
 * Query typed to return a string, keyed by an integer AddressId.
 */
using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Queries
{
    public class GetRegistrationEmailByAddressIdQuery : IQuery<string>
    {
        /// <summary>
        /// Publicly settable, so the id can change after construction.
        /// </summary>
        public int AddressId { get; set; }

        public GetRegistrationEmailByAddressIdQuery(int addressId)
        {
            AddressId = addressId;
        }
    }
}
