/*
 * Selects the TSE archive entries of one company and cash terminal within an inclusive date range,
 * as GetTseProtocolEntryInfosByDateQueryHandler does, but returns each entry with its TseData for
 * export. A non-tracking context is created per call from the injected factory and disposed after
 * the list is built.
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
    public class GetTseProtocolEntryInfosForExportByDateQueryHandler : IQueryHandler<GetTseProtocolEntryInfosForExportByDateQuery, IReadOnlyList<TseProtocolEntryInfoForExport>>
    {
        private readonly IContextFactory _contextFactory;

        public GetTseProtocolEntryInfosForExportByDateQueryHandler(IContextFactory contextFactory)
        {
            _contextFactory = contextFactory;
        }

        // ReSharper disable once UnusedMember.Global
        public IReadOnlyList<TseProtocolEntryInfoForExport> Handle(GetTseProtocolEntryInfosForExportByDateQuery query)
        {
            using (var context = _contextFactory.CreateNonTrackingContext<SellezoContext>())
            {
                // Filtering happens in the database, and the first ToList materialises the
                // entities. The projection then copies the four key fields plus TseData. The
                // result is a fully built list, so it stays usable after the context is disposed.
                return context.TseArchives
                              .Where(x => x.CompanyId == query.CompanyId
                                          && x.CashTerminalSerialNumber == query.CashTerminalSerialNumber
                                          && x.Date >= query.FromDate && x.Date <= query.ToDate)
                              .ToList()
                              .Select(x => new TseProtocolEntryInfoForExport
                                           {
                                               CompanyId = x.CompanyId,
                                               CashTerminalSerialNumber = x.CashTerminalSerialNumber,
                                               Date = x.Date,
                                               CreateDate = x.CreateDate,
                                               TseData = x.TseData
                                           }).ToList();
            }
        }
    }
}
