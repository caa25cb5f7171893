using System.Collections.Generic;
using System.Linq;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries;
using SYRATO.SELLEZO.DataAccess_.Context;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.OperationContracts_.Context;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.SELLEZO.DataAccess_.QueryHandler
{
    public class GetAllClientScheduledUpdatesQueryHandler :
        IQueryHandler<GetAllClientScheduledUpdatesQuery, IEnumerable<ClientScheduledUpdates>>
    {
        private readonly IContextFactory _contextFactory;

        public GetAllClientScheduledUpdatesQueryHandler(IContextFactory contextFactory)
        {
            _contextFactory = contextFactory;
        }

        public IEnumerable<ClientScheduledUpdates> Handle(GetAllClientScheduledUpdatesQuery query)
        {
            using var context = _contextFactory.CreateNonTrackingContext<SellezoContext>();
            // One entry per machine name; only the first scheduled time found in each group is
            // kept, so differing times within a machine are dropped.
            var workingList = context.ClientScheduledUpdates.GroupBy(x => x.MachineName)
                .Select(x => new ClientScheduledUpdates
                {
                    MachineName = x.Key,
                    UpdateFileIds = x.Select(y => y.UpdateFileId),
                    ScheduledTime = x.Select(y => y.ScheduledUpdateTime).FirstOrDefault()
                }).ToList();
            
            // An empty result is returned as null, not as an empty list, so callers must check for
            // null.
            return workingList.Any() ? workingList : null;
        }
        
    }
}
