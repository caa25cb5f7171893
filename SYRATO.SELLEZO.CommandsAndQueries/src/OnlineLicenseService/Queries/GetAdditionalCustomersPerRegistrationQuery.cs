/*
 * Query typed to return a read-only list of AdditionalCustomerPerRegistrationDto, parameterised by
 * a single instance of that same type.
 */
using System.Collections.Generic;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Queries
{
    public class GetAdditionalCustomersPerRegistrationQuery : IQuery<IReadOnlyList<AdditionalCustomerPerRegistrationDto>>
    {
        /// <summary>
        /// Get-only, so the reference cannot be replaced after construction; the constructor makes
        /// no null check.
        /// </summary>
        public AdditionalCustomerPerRegistrationDto Registration { get; }

        public GetAdditionalCustomersPerRegistrationQuery(AdditionalCustomerPerRegistrationDto registration)
        {
            Registration = registration;
        }
    }
}
