using System.Data.SqlClient;

namespace SYRATO.ConnectionManager.Components.SyratoSqlConnectionStringBuilder
{
    /// <summary>
    /// Bereitet die vom Dienst gelieferten Verbindungsstrings für den Client auf.
    /// </summary>
    public class SyratoSqlConnectionStringBuilder
    {
        /// <summary>
        /// Gibt den Verbindungsstring in normalisierter Form zurück; ein leerer bleibt leer.
        /// </summary>
        public string Build(string connectionString)
        {
            return string.IsNullOrWhiteSpace(connectionString) ? string.Empty : new SqlConnectionStringBuilder(connectionString).ConnectionString;
        }
    }
}
