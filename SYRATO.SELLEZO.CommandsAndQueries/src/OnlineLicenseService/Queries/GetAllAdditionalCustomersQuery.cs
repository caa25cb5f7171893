/*
 * Parameterless query typed to return a read-only list of AdditionalCustomerPerRegistrationDto;
 * the type alone forms the request.
 */
using System.Collections.Generic;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Queries
{
    public class GetAllAdditionalCustomersQuery : IQuery<IReadOnlyList<AdditionalCustomerPerRegistrationDto>>
    {
    }
}
