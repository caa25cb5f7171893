using System.Collections.Generic;
using System.Linq;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries;
using SYRATO.SELLEZO.DataAccess_.Context;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.OperationContracts_.Context;

namespace SYRATO.SELLEZO.DataAccess_.QueryHandler
{
    public class GetClientNamesQueryHandler : IQueryHandler<GetClientNamesQuery, IEnumerable<string>>
    {
        
        private readonly IContextFactory _contextFactory;

        public GetClientNamesQueryHandler(IContextFactory contextFactory)
        {
            _contextFactory = contextFactory;
        }

        public IEnumerable<string> Handle(GetClientNamesQuery query)
        {
            using var context = _contextFactory.CreateNonTrackingContext<SellezoContext>();
            // ToList reads the names before the context is disposed; they come back as stored,
            // without de-duplication.
            return context.Clients.Select(x => x.MachineName).ToList();
        }
    }
}
