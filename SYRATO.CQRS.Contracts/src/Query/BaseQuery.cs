namespace SYRATO.CQRS.Query
{
    /// <summary>
    /// Marker base for queries; handlers accept only types deriving from it.
    /// </summary>
    public abstract class BaseQuery<TResult> : IQuery<TResult>
    {
    }

    /// <summary>
    /// A query whose handler returns a result of type TResult.
    /// </summary>
    public interface IQuery<TResult>
    {
    }
}
