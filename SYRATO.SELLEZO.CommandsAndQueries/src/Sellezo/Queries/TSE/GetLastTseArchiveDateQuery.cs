using System;
using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries.TSE
{
    public class GetLastTseArchiveDateQuery : IQuery<DateTime>
    {
        public int CompanyId { get; }

        public string CashTerminalSerialNumber { get; }

        public GetLastTseArchiveDateQuery(int companyId, string cashTerminalSerialNumber)
        {
            CompanyId = companyId;
            CashTerminalSerialNumber = cashTerminalSerialNumber;
        }
    }
}
