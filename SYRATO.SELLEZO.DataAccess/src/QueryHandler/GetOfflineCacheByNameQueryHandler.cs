/*
 * Reads one offline cache entry by name through a short-lived non-tracking context and returns its
 * Value.
 */
using System.Linq;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries;
using SYRATO.SELLEZO.OperationContracts_.Context;
using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.DataAccess_.QueryHandler
{
    public class GetOfflineCacheByNameQueryHandler : IQueryHandler<GetOfflineCacheByNameQuery, string>
    {
        private IContextFactory _contextFactory;

        public GetOfflineCacheByNameQueryHandler(IContextFactory contextFactory)
        {
            _contextFactory = contextFactory;
        }

        public string Handle(GetOfflineCacheByNameQuery query)
        {
            using (var db = _contextFactory.CreateNonTrackingContext<Context.SellezoContext>())
            {
                // No matching row yields null; if several rows share the name, whichever comes
                // first is used, as no order is given.
                return db.OfflineCaches.FirstOrDefault(x => x.Name == query.Name)?.Value;
            }
        }
    }
}
