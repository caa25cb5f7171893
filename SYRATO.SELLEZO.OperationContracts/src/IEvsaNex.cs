using System;

namespace SYRATO.SELLEZO.OperationContracts_
{
    /// <summary>
    /// Customer identity of this installation: OSA id and SELLEZO id.
    /// </summary>
    public interface IEvsaNex
    {
        string SellezoId { get; }

        string GeneratedSellezoId { get; }

        Guid OsaId { get; }

        string GetDescription { get; }

        void ResetEvsaNexCache();

        void CreateVcsGuid();
    }
}
