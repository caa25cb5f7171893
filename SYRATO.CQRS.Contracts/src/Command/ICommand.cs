using System;

namespace SYRATO.CQRS.Command
{
    /// <summary>
    /// Every command exposes an id, which a result store can use to tell commands apart.
    /// </summary>
    public interface ICommand
    {
        Guid Guid { get; }
    }

    /// <summary>
    /// A command whose handler returns a result of type TResult.
    /// </summary>
    public interface ICommand<TResult> : ICommand
    {
    }
}
