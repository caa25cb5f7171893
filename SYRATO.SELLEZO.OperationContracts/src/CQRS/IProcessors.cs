namespace SYRATO.SELLEZO.OperationContracts_.CQRS
{
    /// <summary>
    /// Hands a command to the handler registered for its type.
    /// </summary>
    public interface ICommandProcessor
    {
        void Process(ICommand command);

        TResult Process<TResult>(ICommandWithReturnValue<TResult> command);
    }

    /// <summary>
    /// Hands a query to the handler registered for its type and returns its result.
    /// </summary>
    public interface IQueryProcessor
    {
        TResult Process<TResult>(IQuery<TResult> query);
    }
}
