/*
 * Returns the SQL Server name that the server behind the Sellezo context reports for itself, read
 * with a raw query.
 */
using System.Linq;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries;
using SYRATO.SELLEZO.OperationContracts_.Context;
using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.DataAccess_.QueryHandler
{
    public class GetSellezoSqlServerNameQueryHandler : IQueryHandler<GetSellezoSqlServerNameQuery, string>
    {
        private readonly IContextFactory _contextFactory;

        public GetSellezoSqlServerNameQueryHandler(IContextFactory contextFactory)
        {
            _contextFactory = contextFactory;
        }

        public string Handle(GetSellezoSqlServerNameQuery query)
        {
            using (var db = _contextFactory.CreateTrackingContext<Context.SellezoContext>())
            {
                // @@Servername is the server's own configured name, which need not match the host
                // in the connection string; an empty result yields null.
                return db.Database.SqlQuery<string>("select @@Servername").FirstOrDefault();
            }
        }
    }
}
