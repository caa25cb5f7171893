using System;
using System.Linq;
using Common.Logging;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries;
using SYRATO.SELLEZO.OperationContracts_.Context;
using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.DataAccess_.QueryHandler
{
    public class GetUpdatesEmailQueryHandler : IQueryHandler<GetUpdatesEmailQuery, string>
    {
        private readonly IContextFactory _contextFactory;

        private readonly ILog _log = LogManager.GetLogger<GetUpdatesEmailQueryHandler>();

        public GetUpdatesEmailQueryHandler(IContextFactory contextFactory)
        {
            _contextFactory = contextFactory;
        }

        /// <summary>
        /// Always returns a string: the address for update notices, or empty when it is missing or
        /// reading it fails.
        /// </summary>
        public string Handle(GetUpdatesEmailQuery query)
        {
            using (var db = _contextFactory.CreateNonTrackingContext<Context.SellezoContext>())
            {
                try
                {
                    var row = db.OsaRegistration.FirstOrDefault();
                    return row == null || string.IsNullOrWhiteSpace(row.UpdatesEmail) ? string.Empty : row.UpdatesEmail;
                }
                catch (Exception e)
                {
                    _log.Error(m => m("Fehler beim Abruf der Updates Email-Adresse"), e);
                    return string.Empty;
                }
            }
        }
    }
}
