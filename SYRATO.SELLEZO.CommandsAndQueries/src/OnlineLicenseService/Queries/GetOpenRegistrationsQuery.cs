/*
 * Parameterless query typed to return a sequence of RegistrationDto; it carries no inputs.
 */
using SYRATO.LicensingContracts_;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using System.Collections.Generic;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Queries
{
    public class GetOpenRegistrationsQuery : IQuery<IEnumerable<RegistrationDto>>
    {
    }
}
