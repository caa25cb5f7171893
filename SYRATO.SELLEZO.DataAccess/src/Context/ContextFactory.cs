using System;
using System.Data.Entity;
using SYRATO.SELLEZO.OperationContracts_.Context;

namespace SYRATO.SELLEZO.DataAccess_.Context
{
    /// <summary>
    /// Creates a new context for each unit of work; the caller disposes it.
    /// </summary>
    public class ContextFactory : IContextFactory
    {
        public T CreateTrackingContext<T>() where T : DbContext
        {
            return Activator.CreateInstance<T>();
        }

        /// <summary>
        /// For reading only: changes are not detected, so SaveChanges on this context writes
        /// nothing that was changed on loaded entities.
        /// </summary>
        public T CreateNonTrackingContext<T>() where T : DbContext
        {
            var context = Activator.CreateInstance<T>();
            context.Configuration.AutoDetectChangesEnabled = false;
            return context;
        }
    }
}
