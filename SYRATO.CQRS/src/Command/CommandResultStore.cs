using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace SYRATO.CQRS.Command
{
    /// <summary>
    /// Represents command result store for command infrastructure.
    /// </summary>
    public sealed class CommandResultStore: ICommandResultStore
    {
        /// <summary>
        /// Local thread safe result store.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, object> _store;

        /// <summary>
        /// Initializes store.
        /// </summary>
        public CommandResultStore()
        {
            _store = new ConcurrentDictionary<Guid, object>();
        }

        /// <summary>
        /// Add or Update the result of the executed request.
        /// </summary>
        /// <typeparam name="TCommand">Command type.</typeparam>
        /// <typeparam name="TResult">Command result type.</typeparam>
        /// <param name="command">Command instance.</param>
        /// <param name="result">Execution result.</param>
        public void AddOrUpdate<TCommand, TResult>(TCommand command, TResult result) where TCommand : BaseCommand, ICommand<TResult>
        {
            // The check, remove and add are separate steps, so a concurrent writer for the same
            // Guid can slip in between them; TryAdd then fails silently and that writer's result
            // is kept.
            if (_store.ContainsKey(command.Guid))
            {
                object removedevent;
                _store.TryRemove(command.Guid, out removedevent);
            }
            _store.TryAdd(command.Guid, result);
        }

        /// <summary>
        /// Gets the result of the executed request.
        /// </summary>
        /// <typeparam name="TResult">Request result type.</typeparam>
        /// <param name="command">Command instance.</param>
        /// <returns>Returns execution result.</returns>
        public TResult GetResult<TResult>(ICommand<TResult> command)
        {
            // A missing Guid returns default(TResult), which for reference types is null and for
            // value types is zero or false, so it cannot be told apart from a stored default.
            Object returnedResult;
            if (!_store.TryGetValue(command.Guid, out returnedResult))
            {
                return default(TResult);
            }
            // The cast throws InvalidCastException if a result of another type was stored under
            // the same Guid.
            return (TResult)returnedResult;
        }
    }
}
