using SYRATO.ConnectionInfoServiceShared.OperationContracts;

namespace SYRATO.SELLEZO.OperationContracts_.Server.ConnectionManager
{
    /// <summary>
    /// The ServerService's connection store: every operation of the client and the admin contract.
    /// </summary>
    public interface IConnectionInfoService : IConnectionInfoServiceAdminClient
    {
    }
}
