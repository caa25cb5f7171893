/*
 * Runs a command through ExecuteInternal, then hands the command and its result to the injected
 * result store before returning the result; if ExecuteInternal throws, nothing is stored.
 */
namespace SYRATO.CQRS.Command
{
    public abstract class BaseCommandResultHandler<TCommand, TResult> : ICommandHandler<TCommand, TResult> where TCommand : BaseCommand, ICommand<TResult>
    {
        #region Private-Members
        private readonly ICommandResultStore _commandResultStore;
        #endregion

        #region Public-Methods
        public TResult Execute(TCommand command)
        {
            TResult result = ExecuteInternal(command);

            WriteToCommandResultStore(command, result);

            return result;
        }
        #endregion

        #region Protected-Methods
        protected BaseCommandResultHandler(ICommandResultStore commandResultStore)
        {
            _commandResultStore = commandResultStore;
        }
        protected abstract TResult ExecuteInternal(TCommand command);

        /// <summary>
        /// Overriding lets a subclass change or skip recording; the base passes both values to
        /// AddOrUpdate.
        /// </summary>
        protected virtual void WriteToCommandResultStore(TCommand command, TResult result)
        {
            _commandResultStore.AddOrUpdate(command, result);
        }
        #endregion
    }
}
