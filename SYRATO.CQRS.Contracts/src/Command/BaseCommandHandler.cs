/*
 * Execute passes the command straight to ExecuteInternal, which each concrete handler overrides to
 * carry out a command that returns no result.
 */
namespace SYRATO.CQRS.Command
{
    public abstract class BaseCommandHandler<TCommand> : ICommandHandler<TCommand> where TCommand : BaseCommand
    {
        #region Public-Methods
        public void Execute(TCommand command) => ExecuteInternal(command);
        #endregion

        #region Protected-Methods
        protected abstract void ExecuteInternal(TCommand command);
        #endregion
    }
}
