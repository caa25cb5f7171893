/*
 * Stores a command's result, adding or replacing it, and reads back the result for a command.
 */
namespace SYRATO.CQRS.Command
{
    public interface ICommandResultStore
    {
        void AddOrUpdate<TCommand, TResult>(TCommand command, TResult result) where TCommand : BaseCommand, ICommand<TResult>;
        TResult GetResult<TResult>(ICommand<TResult> command);
    }
}
