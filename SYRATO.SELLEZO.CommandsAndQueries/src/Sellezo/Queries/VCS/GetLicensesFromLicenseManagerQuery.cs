using System.Collections.Generic;
using SYRATO.LicensingContracts_;
using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries.VCS
{
    public class GetLicensesFromLicenseManagerQuery : IQuery<List<LicenseInfoWithUserRestrictionDto>>
    {
    }
}
