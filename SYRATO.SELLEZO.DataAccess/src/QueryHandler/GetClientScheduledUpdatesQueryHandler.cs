/*
 * Fetches the ids of the update files scheduled for one machine, matching on the query's machine
 * name. It opens a fresh non-tracking context per call and returns either those ids or null.
 */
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
        /// Returns null when the machine has no scheduled update, else the ids of its scheduled
        /// update files.
        /// </summary>
        public IEnumerable<Guid> Handle(GetClientScheduledUpdatesQuery query)
        {
            // The context lives only for this call, and ToList runs the query inside the using
            // block, so the result never depends on the disposed context.
            using (var db = _contextFactory.CreateNonTrackingContext<Context.SellezoContext>())
            {
                // Duplicates are kept: two schedule rows with the same file id give that id twice.
                var scheduled = db.ClientScheduledUpdates.Where(x => x.MachineName == query.MachineName).Select(x => x.UpdateFileId).ToList();
                if (!scheduled.Any())
                {
                    return null;
                }

                return scheduled;
            }
        }
    }
}
