namespace SYRATO.SELLEZO.OperationContracts_.CQRS
{
    /// <summary>
    /// Marks a command that is handled by an <see cref="ICommandHandler{TCommand}"/>.
    /// </summary>
    public interface ICommand
    {
    }

    /// <summary>
    /// Marks a command whose handler returns a result.
    /// </summary>
    public interface ICommandWithReturnValue<TResult>
    {
    }
}
