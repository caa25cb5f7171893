namespace SYRATO.CQRS.Query
{
    /// <summary>
    /// Query handlers return a result and take nothing stored alongside it.
    /// </summary>
    public interface IQueryHandler<in TQuery, out TResult> : IQueryHandler where TQuery : IQuery<TResult>
    {
    /// <summary>
    /// Executes the specified query.
    /// </summary>
    /// <param name="query">The query.</param>
        TResult Execute(TQuery query);
    }

    /// <summary>
    /// Non-generic marker of all query handlers, used for assembly scanning and constraints.
    /// </summary>
    public interface IQueryHandler
    {
    }
}
