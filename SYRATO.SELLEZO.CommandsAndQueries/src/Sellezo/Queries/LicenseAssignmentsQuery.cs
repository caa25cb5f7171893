using System.Collections.Generic;
using SYRATO.LicensingContracts_;
using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries
{
    public class LicenseAssignmentsQuery : IQuery<IEnumerable<LicenseAssignmentDto>>
    {
    }
}
