namespace SYRATO.CQRS.Command
{
    /// <summary>
    /// Dispatches a command to its handler; the generic overload returns the handler's result.
    /// </summary>
    public interface ICommandProcessor
    {
        /// <summary>
        /// Executes the specified command.
        /// </summary>
        /// <param name="command">The command.</param>
        void Execute(ICommand command);

        /// <summary>
        /// Executes the specified command.
        /// </summary>
        /// <param name="command">The command.</param>
        TResult Execute<TResult>(ICommand<TResult> command);
    }
}
