using System.Data.Entity;

namespace SYRATO.SELLEZO.OperationContracts_.Context
{
    /// <summary>
    /// Creates database contexts, with or without change tracking.
    /// </summary>
    public interface IContextFactory
    {
        T CreateTrackingContext<T>() where T : DbContext;

        T CreateNonTrackingContext<T>() where T : DbContext;
    }
}
