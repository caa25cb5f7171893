/*
 * Parameterless query typed to return a ReleaseProcess; it carries no inputs.
 */
using SYRATO.LicensingContracts_;
using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Queries
{
    public class GetActiveReleaseProcessQuery : IQuery<ReleaseProcess>
    {
    }
}
