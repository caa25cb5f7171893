/*
 * Parameterless query whose declared result type is ReleaseProcess.
 */
using SYRATO.LicensingContracts_;
using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Queries
{
    public class GetActiveReleaseProcessInfoQuery : IQuery<ReleaseProcess>
    {
    }
}
