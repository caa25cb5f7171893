/*
 * Query typed to return a string, selected by an integer customer id and an EmailType value.
 */
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Queries
{
    public class GetCustomerEmailByTypeQuery : IQuery<string>
    {
        public int CustomerId { get; }
        public EmailType EmailType { get; }

        /// <summary>
        /// Neither argument is validated; both properties are read-only after construction.
        /// </summary>
        public GetCustomerEmailByTypeQuery(int customerId, EmailType emailType)
        {
            CustomerId = customerId;
            EmailType = emailType;
        }
    }
}
