/*
 * Returns the technical contact e-mail from the first OsaRegistration row, or an empty string when
 * none is set or the read fails.
 */
using System;
using System.Linq;
using System.Net.Mail;
using Common.Logging;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries;
using SYRATO.SELLEZO.OperationContracts_.Context;
using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.DataAccess_.QueryHandler
{
    public class GetTechEmailQueryHandler : IQueryHandler<GetTechEmailQuery, string>
    {
        private readonly IContextFactory _contextFactory;

        private readonly ILog _log = LogManager.GetLogger<GetTechEmailQueryHandler>();

        public GetTechEmailQueryHandler(IContextFactory contextFactory)
        {
            _contextFactory = contextFactory;
        }

        public string Handle(GetTechEmailQuery query)
        {
            using (var db = _contextFactory.CreateNonTrackingContext<Context.SellezoContext>())

            {
                try
                {
                    // No ordering is applied, so with several rows any one of them may be read.
                    var row = db.OsaRegistration.FirstOrDefault();
                    if (row == null || string.IsNullOrWhiteSpace(row.TechEmail))
                    {
                        // An empty string rather than null is returned for both a missing row and
                        // a blank or whitespace-only address.
                        return string.Empty;
                    }

                    return row.TechEmail;
                }
                catch (Exception e)
                {
                    // Errors are logged and swallowed, so a failed read looks to callers the same
                    // as an unset address.
                    _log.Error(m => m("Fehler beim Abruf der Tech Email-Adresse"), e);
                    return string.Empty;
                }
            }
        }
    }
}
