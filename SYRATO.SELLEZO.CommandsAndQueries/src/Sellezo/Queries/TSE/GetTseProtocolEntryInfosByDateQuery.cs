using System;
using System.Collections.Generic;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.SharedContracts_.DataContracts.TSE;

namespace SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries.TSE
{
    public class GetTseProtocolEntryInfosByDateQuery : IQuery<IReadOnlyList<TseProtocolEntryInfo>>
    {
        public int CompanyId { get; }

        public string CashTerminalSerialNumber { get; }

        public DateTime FromDate { get; }

        public DateTime ToDate { get; }

        public GetTseProtocolEntryInfosByDateQuery(int companyId, string cashTerminalSerialNumber, DateTime fromDate, DateTime toDate)
        {
            CompanyId = companyId;
            CashTerminalSerialNumber = cashTerminalSerialNumber;
            FromDate = fromDate;
            ToDate = toDate;
        }
    }
}
