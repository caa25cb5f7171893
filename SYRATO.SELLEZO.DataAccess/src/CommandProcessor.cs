using System;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SimpleInjector;

namespace SYRATO.SELLEZO.DataAccess_
{
    internal sealed class CommandProcessor : ICommandProcessor
    {
        private readonly Container _container;

        public CommandProcessor(Container container)
        {
            _container = container;
        }

        public void Process(ICommand command)
        {
            if (command == null)
                throw new ArgumentNullException(nameof(command));

            // The handler type is closed over the runtime type of the command, so a handler
            // registered only for a base command type is not found.
            var handlerType = typeof(ICommandHandler<>).MakeGenericType(command.GetType());
            dynamic handler = _container.GetInstance(handlerType);
            // The dynamic cast binds Handle to the concrete command type at run time.
            handler.Handle((dynamic)command);
        }

        public TResult Process<TResult>(ICommandWithReturnValue<TResult> command)
        {
            if (command == null)
                throw new ArgumentNullException(nameof(command));

            // TResult from the call site must match the handler's declared result type exactly, or
            // resolution fails.
            var handlerType = typeof(ICommandWithReturnValueHandler<,>).MakeGenericType(command.GetType(), typeof(TResult));
            dynamic handler = _container.GetInstance(handlerType);
            return handler.Handle((dynamic)command);
        }
    }
}
