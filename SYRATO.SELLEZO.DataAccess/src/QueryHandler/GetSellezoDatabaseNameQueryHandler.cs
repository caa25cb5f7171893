/*
 * Asks the server for the name of the database the Sellezo context is connected to, using a raw
 * SQL query on a tracking context.
 */
using System.Linq;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries;
using SYRATO.SELLEZO.OperationContracts_.Context;
using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.DataAccess_.QueryHandler
{
    public class GetSellezoDatabaseNameQueryHandler : IQueryHandler<GetSellezoDatabaseNameQuery, string>
    {
        private readonly IContextFactory _contextFactory;

        public GetSellezoDatabaseNameQueryHandler(IContextFactory contextFactory)
        {
            _contextFactory = contextFactory;
        }

        public string Handle(GetSellezoDatabaseNameQuery query)
        {
            using (var db = _contextFactory.CreateTrackingContext<Context.SellezoContext>())
            {
                // Db_Name() without an argument names the current database, and FirstOrDefault
                // turns an empty result into null.
                return db.Database.SqlQuery<string>("select Db_Name()").FirstOrDefault();
            }
        }
    }
}
