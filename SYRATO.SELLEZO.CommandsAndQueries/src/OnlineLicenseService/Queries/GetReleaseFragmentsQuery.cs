/*
 * Parameterless query typed to return a read-only list of ReleaseFragment.
 */
using SYRATO.LicensingContracts_;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using System.Collections.Generic;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Queries
{
    public class GetReleaseFragmentsQuery : IQuery<IReadOnlyList<ReleaseFragment>>
    {
    }
}
