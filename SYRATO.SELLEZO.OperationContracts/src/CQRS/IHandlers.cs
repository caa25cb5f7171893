namespace SYRATO.SELLEZO.OperationContracts_.CQRS
{
    public interface ICommandHandler<in TCommand> where TCommand : ICommand
    {
        void Handle(TCommand command);
    }

    public interface ICommandWithReturnValueHandler<in TCommand, out TResult> where TCommand : ICommandWithReturnValue<TResult>
    {
        TResult Handle(TCommand command);
    }

    public interface IQueryHandler<in TQuery, out TResult> where TQuery : IQuery<TResult>
    {
        TResult Handle(TQuery query);
    }
}
