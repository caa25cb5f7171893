/*
 * Resolves a query handler from the SimpleInjector container by the query's runtime type and
 * result type, then invokes it with dynamic dispatch.
 */
using SimpleInjector;
using System;
using System.Diagnostics;

namespace SYRATO.CQRS.Query
{
    public sealed class QueryProcessor : IQueryProcessor
    {
        private readonly Container _container;

        public QueryProcessor(Container container)
        {
            _container = container;
        }

        [DebuggerStepThrough]
        public TResult Execute<TResult>(IQuery<TResult> query)
        {
            // A query of class Q returning int resolves IQueryHandler<Q, int>.
            Type queryHandlerType = typeof(IQueryHandler<,>).MakeGenericType(query.GetType(), typeof(TResult));

            dynamic handler = _container.GetInstance(queryHandlerType);

            return handler.Execute((dynamic)query);
        }
    }
}
