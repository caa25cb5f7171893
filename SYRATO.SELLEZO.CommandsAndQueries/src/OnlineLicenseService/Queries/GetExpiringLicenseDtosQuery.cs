/*
 * Parameterless query typed to return a read-only list of RegistrationDto; it takes no inputs.
 */
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.LicensingContracts_;
using System.Collections.Generic;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Queries
{
    public class GetExpiringLicenseDtosQuery : IQuery<IReadOnlyList<RegistrationDto>>
    {
    }
}
