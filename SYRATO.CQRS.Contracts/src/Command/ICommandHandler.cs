namespace SYRATO.CQRS.Command
{
    /// <summary>
    /// Contravariant in TCommand, so a handler for a base command type can stand in for a derived
    /// one.
    /// </summary>
    public interface ICommandHandler<in TCommand> : ICommandHandler where TCommand : ICommand
    {
    /// <summary>
    /// Executes the specified command.
    /// </summary>
    /// <param name="command">The command.</param>
        void Execute(TCommand command);
    }

    /// <summary>
    /// Variant for commands that produce a result; TCommand must declare that result type.
    /// </summary>
    public interface ICommandHandler<in TCommand, out TResult> : ICommandHandler where TCommand : ICommand<TResult>
    {
    /// <summary>
    /// Executes the specified command.
    /// </summary>
    /// <param name="command">The command.</param>
        TResult Execute(TCommand command);
    }

    /// <summary>
    /// Non-generic marker of all command handlers, used for assembly scanning and constraints.
    /// </summary>
    public interface ICommandHandler
    {
    }
}
