/*
 * Routes each command to a handler resolved from the SimpleInjector container, keyed by the
 * command's runtime type.
 */
using SimpleInjector;
using System;
using System.Diagnostics;

namespace SYRATO.CQRS.Command
{
    public sealed class CommandProcessor : ICommandProcessor
    {
        private readonly Container _container;

        public CommandProcessor(Container container)
        {
            _container = container;
        }

        [DebuggerStepThrough]
        public void Execute(ICommand command)
        {
            // Uses the runtime type, so a command of class X resolves ICommandHandler<X> even when
            // passed as ICommand.
            Type commandHandlerType = typeof(ICommandHandler<>)
                .MakeGenericType(command.GetType());

            dynamic handler = _container.GetInstance(commandHandlerType);

            // Casting to dynamic binds Execute at runtime to the closed handler's overload for the
            // concrete command type.
            handler.Execute((dynamic)command);
        }

        [DebuggerStepThrough]
        public TResult Execute<TResult>(ICommand<TResult> command)
        {
            Type commandHandlerType = typeof(ICommandHandler<,>)
                .MakeGenericType(command.GetType(), typeof(TResult));

            dynamic handler = _container.GetInstance(commandHandlerType);

            return handler.Execute((dynamic)command);
        }
    }
}
