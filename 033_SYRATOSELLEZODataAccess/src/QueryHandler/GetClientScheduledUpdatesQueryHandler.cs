using System;
using System.Collections.Generic;
using System.Linq;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries;
using SYRATO.SELLEZO.OperationContracts_.Context;
using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.DataAccess_.QueryHandler
{
    public class GetClientScheduledUpdatesQueryHandler : IQueryHandler<GetClientScheduledUpdatesQuery, IEnumerable<Guid>>
    {
        private readonly IContextFactory _contextFactory;

        public GetClientScheduledUpdatesQueryHandler(IContextFactory contextFactory)
        {
            _contextFactory = contextFactory;
        }

        /// <summary>
        /// Returns null when the machine has no scheduled update, and an empty list when it has
        /// one, so callers must handle both cases.
        /// </summary>
        public IEnumerable<Guid> Handle(GetClientScheduledUpdatesQuery query)
        {
            using (var db = _contextFactory.CreateNonTrackingContext<Context.SellezoContext>())
            {
                // Only the first matching row for the machine name is looked at, even if there are
                // more.
                var scheduled = db.ClientScheduledUpdates.FirstOrDefault(x => x.MachineName == query.MachineName);
                if (scheduled == null)
                {
                    return null;
                }

                db.ClientScheduledUpdates.Remove(scheduled);

                return new List<Guid>();
            }
        }
    }
}
