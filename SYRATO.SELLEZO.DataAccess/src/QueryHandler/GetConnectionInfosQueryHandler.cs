using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using SYRATO.ConnectionInfoServiceShared.DataContracts;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries;
using SYRATO.SELLEZO.DataAccess_.Context;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.OperationContracts_.Context;

namespace SYRATO.SELLEZO.DataAccess_.QueryHandler
{
    /// <summary>
    /// Lists the stored connections; a connection is marked default when it is the default of its
    /// database type.
    /// </summary>
    public class GetConnectionInfosQueryHandler : IQueryHandler<GetConnectionInfosQuery, IEnumerable<ConnectionInfo>>
    {
        private readonly IContextFactory _contextFactory;

        public GetConnectionInfosQueryHandler(IContextFactory contextFactory)
        {
            _contextFactory = contextFactory;
        }

        public IEnumerable<ConnectionInfo> Handle(GetConnectionInfosQuery query)
        {
            using (var context = _contextFactory.CreateNonTrackingContext<SellezoContext>())
            {
                return context.Connections.Include(x => x.DefaultConnection).ToArray()
                    .Select(x => new ConnectionInfo(x.Name, x.ApplicationId, x.ConnectionString, x.DefaultConnection != null))
                    .ToArray();
            }
        }
    }
}
