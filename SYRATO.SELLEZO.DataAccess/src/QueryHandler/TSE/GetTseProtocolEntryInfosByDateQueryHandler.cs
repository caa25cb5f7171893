/*
 * Returns the TSE archive entries of one company and cash terminal whose Date lies between
 * FromDate and ToDate, both bounds inclusive, as TseProtocolEntryInfo objects without the TseData
 * payload. Each call opens its own non-tracking context from the injected factory and disposes it
 * once the result list is built.
 */
using System.Collections.Generic;
using System.Linq;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries.TSE;
using SYRATO.SELLEZO.DataAccess_.Context;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.OperationContracts_.Context;
using SYRATO.SELLEZO.SharedContracts_.DataContracts.TSE;

namespace SYRATO.SELLEZO.DataAccess_.QueryHandler.TSE
{
    public class GetTseProtocolEntryInfosByDateQueryHandler : IQueryHandler<GetTseProtocolEntryInfosByDateQuery, IReadOnlyList<TseProtocolEntryInfo>>
    {
        private readonly IContextFactory _contextFactory;

        public GetTseProtocolEntryInfosByDateQueryHandler(IContextFactory contextFactory)
        {
            _contextFactory = contextFactory;
        }

        // ReSharper disable once UnusedMember.Global
        public IReadOnlyList<TseProtocolEntryInfo> Handle(GetTseProtocolEntryInfosByDateQuery query)
        {
            using (var context = _contextFactory.CreateNonTrackingContext<SellezoContext>())
            {
                // The Where clause runs in the database. The first ToList loads the matching
                // entities, so the projection runs in memory. The second ToList builds the
                // returned list before the context is disposed.
                return context.TseArchives
                              .Where(x => x.CompanyId == query.CompanyId
                                          && x.CashTerminalSerialNumber == query.CashTerminalSerialNumber
                                          && x.Date >= query.FromDate && x.Date <= query.ToDate)
                              .ToList()
                              .Select(x => new TseProtocolEntryInfo
                                           {
                                               CompanyId = x.CompanyId,
                                               CashTerminalSerialNumber = x.CashTerminalSerialNumber,
                                               Date = x.Date,
                                               CreateDate = x.CreateDate
                                           }).ToList();
            }
        }
    }
}
