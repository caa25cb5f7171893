using SYRATO.ConnectionManager.Contracts.DataContracts;

namespace SYRATO.ConnectionManager.Contracts.SharedContracts
{
    /// <summary>
    /// Liefert die konfigurierten Verbindungen.
    /// </summary>
    public interface IConnectionInfoService
    {
        ConfigIdentifier[] GetConfiguredConnections();
        ConfigIdentifier[] GetConfiguredConnectionsByType(DatabaseType databaseType);
    }
}
