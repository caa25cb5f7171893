/*
 * CQRS query that takes one customer id and expects a sequence of ProductLicenseInfoDto, the same
 * DTO type that AddLicensesCommand carries.
 */
using System.Collections.Generic;
using SYRATO.LicensingContracts_;
using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.CommandsAndQueries_.LicensingApp.Queries
{
    public class GetLicensesFromStepsByCustomerIdQuery : IQuery<IEnumerable<ProductLicenseInfoDto>>
    {
        public int CustomerId { get; }

        public GetLicensesFromStepsByCustomerIdQuery(int customerId)
        {
            CustomerId = customerId;
        }
    }
}
