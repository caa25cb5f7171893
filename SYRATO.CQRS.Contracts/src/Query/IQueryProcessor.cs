namespace SYRATO.CQRS.Query
{
    /// <summary>
    /// Dispatches a query to its handler and returns its result.
    /// </summary>
    public interface IQueryProcessor
    {
        /// <summary>
        /// Executes the specified query.
        /// </summary>
        /// <param name="query">The query.</param>
        TResult Execute<TResult>(IQuery<TResult> query);
    }
}
