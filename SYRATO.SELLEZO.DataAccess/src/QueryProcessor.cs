using System;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SimpleInjector;

namespace SYRATO.SELLEZO.DataAccess_
{
    internal sealed class QueryProcessor : IQueryProcessor
    {
        private readonly Container _container;

        public QueryProcessor(Container container)
        {
            _container = container;
        }

        public TResult Process<TResult>(IQuery<TResult> query)
        {
            if (query == null)
                throw new ArgumentNullException(nameof(query));

            // Closed over the runtime query type and TResult; the registered handler must declare
            // both exactly.
            var handlerType = typeof(IQueryHandler<,>).MakeGenericType(query.GetType(), typeof(TResult));
            dynamic handler = _container.GetInstance(handlerType);
            // The dynamic cast binds Handle to the concrete query type at run time.
            return handler.Handle((dynamic)query);
        }
    }
}
