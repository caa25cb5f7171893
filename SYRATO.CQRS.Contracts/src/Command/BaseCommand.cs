/*
 * Each command instance gets its own Guid, generated once at construction.
 */
using System;

namespace SYRATO.CQRS.Command
{
    public abstract class BaseCommand : ICommand
    {
        public Guid Guid { get; } = Guid.NewGuid();
    }
}
