/*
 * Reads the SQL maintenance parameter stored in the settings row keyed by
 * SqlMaintenanceConstants.IdForDatabase and returns it as raw text for callers to interpret.
 */
using System.Linq;
using Common.Logging;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries;
using SYRATO.SELLEZO.OperationContracts_.Context;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.SELLEZO.DataAccess_.QueryHandler
{
    public class GetSqlMaintenanceSettingsQueryHandler : IQueryHandler<GetSqlMaintenanceSettingsQuery, string>
    {
        private readonly IContextFactory _contextFactory;
        private readonly ILog _log;

        public GetSqlMaintenanceSettingsQueryHandler(IContextFactory contextFactory)
        {
            _contextFactory = contextFactory;
            _log = LogManager.GetLogger<GetSqlMaintenanceSettingsQueryHandler>();
        }

        public string Handle(GetSqlMaintenanceSettingsQuery query)
        {
            using (var db = _contextFactory.CreateTrackingContext<Context.SellezoContext>())
            {
                // Handle never reads the query argument; the row is chosen only by the fixed key.
                var setting = db.Settings.FirstOrDefault(x => x.Id == SqlMaintenanceConstants.IdForDatabase);
                if (setting == null)
                {
                    return  null;
                }

                // A missing row and a blank or whitespace-only Parameter both yield null, so
                // callers see a single "not configured" case, while non-blank text is returned
                // untrimmed.
                if (string.IsNullOrWhiteSpace(setting.Parameter))
                {
                    return null;
                }

                return setting.Parameter;
            }
        }
    }
}
