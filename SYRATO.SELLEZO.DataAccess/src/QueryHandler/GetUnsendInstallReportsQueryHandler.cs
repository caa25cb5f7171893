/*
 * Gathers install reports that have no transmission date and whose machine is still listed among
 * the clients, and copies them into InstallReportData objects. All data is read within one
 * non-tracking context that is disposed before the arrays are returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries;
using SYRATO.SELLEZO.OperationContracts_.Context;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.SELLEZO.DataAccess_.QueryHandler
{
    public class GetUnsendInstallReportsQueryHandler : IQueryHandler<GetUnsendInstallReportsQuery, IReadOnlyList<InstallReportData>>
    {
        private readonly IContextFactory _contextFactory;

        public GetUnsendInstallReportsQueryHandler(IContextFactory contextFactory)
        {
            _contextFactory = contextFactory;
        }

        /// <summary>
        /// Returns reports not yet transmitted, for machines that are still registered as clients.
        /// </summary>
        public IReadOnlyList<InstallReportData> Handle(GetUnsendInstallReportsQuery query)
        {
            using (var db = _contextFactory.CreateNonTrackingContext<Context.SellezoContext>())

            {
                // Loaded first so that reports of removed machines are filtered out in the
                // database query through Contains.
                var allClients = db.Clients.Select(x => x.MachineName).ToArray();

                // The first ToArray runs the database query, and the mapping runs in memory. A
                // missing InstallationDate falls back to ReportDate, so a report with report date
                // R and no installation date gets R for both.
                var installReports = db.InstallReports.Where(x => x.TransmissionDate == null && allClients.Contains(x.MachineName))
                    .ToArray()
                    .Select(x => new InstallReportData
                    {
                        KindOfOperation = x.KindOfOperation,
                        MachineName = x.MachineName,
                        ReportDate = x.ReportDate, InstallationDate = x.InstallationDate ?? x.ReportDate,
                        ProductName = x.ProductName,
                        Version = x.Version,
                        Publisher = x.Publisher
                    })
                    .ToArray();

                // With no matching reports the result is an empty array, not null.
                return installReports;
            }
        }
    }

}
