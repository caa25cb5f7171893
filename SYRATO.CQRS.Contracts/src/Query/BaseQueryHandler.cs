/*
 * Execute forwards the query to ExecuteInternal, which each concrete handler overrides, and
 * returns its result unchanged.
 */
namespace SYRATO.CQRS.Query
{
    public abstract class BaseQueryHandler<TQuery, TResult> : IQueryHandler<TQuery, TResult> where TQuery : BaseQuery<TResult>
    {
        #region Public-Methods
        public TResult Execute(TQuery query) => ExecuteInternal(query);
        #endregion
        
        #region Protected-Methods
        protected abstract TResult ExecuteInternal(TQuery query);
        #endregion
    }
}
