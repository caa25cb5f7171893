namespace SYRATO.SELLEZO.OperationContracts_.CQRS
{
    /// <summary>
    /// Marks a query whose handler returns a <typeparamref name="TResult"/>.
    /// </summary>
    public interface IQuery<TResult>
    {
    }
}
