using System;
using System.Data;
using System.Data.SqlClient;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries.DatabaseTools;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using Common.Logging;

namespace SYRATO.SELLEZO.DataAccess_.QueryHandler.DatabaseTools
{
	/// <summary>
	/// This class holds the logic for the <see cref="GetLastBackupDateQuery"/> query.
	/// </summary>
	internal class GetLastBackupDateQueryHandler : IQueryHandler<GetLastBackupDateQuery, DateTime?>
	{
		readonly ILog _log = LogManager.GetLogger<GetLastBackupDateQueryHandler>();

		#region Implementation of IQueryHandler<GetLastBackupDateQuery, DateTime?>

		/// <summary>
		/// Processes the query and delivers the last backup date or <code>null</code>.
		/// </summary>
		/// <param name="query">The <see cref="GetLastBackupDateQuery"/> instance to handle.</param>
		/// <returns>The result of the query: the last backup date or <code>null</code></returns>
		public DateTime? Handle(GetLastBackupDateQuery query)
		{
			try
			{
				var connectionString = new SqlConnectionStringBuilder(query.ConnectionString);
				using (var sqlConnection = new SqlConnection(connectionString.ConnectionString))
				using (var sqlCommand = sqlConnection.CreateCommand())
				{
					// MAX yields one row even when no backup exists, with NULL in it, so the
					// result is a date or null, never an empty set.
					sqlCommand.CommandText = "SELECT MAX(backup_finish_date) FROM msdb.dbo.backupset WHERE database_name = @databaseName";
					sqlCommand.Parameters.Add("@databaseName", SqlDbType.NVarChar);
					// The name comes from the Initial Catalog of the connection string; without
					// one the parameter is empty and no backup row matches.
					sqlCommand.Parameters["@databaseName"].Value = connectionString.InitialCatalog;
					sqlConnection.Open();
					// A NULL comes back as DBNull, which the "as" cast turns into null to mean no
					// backup.
					return sqlCommand.ExecuteScalar() as DateTime?;
				}
			}
			catch (Exception e)
			{
				// Failures are only traced and return null, which looks the same to callers as
				// having no backup.
				_log.Trace(m => m("Fehler beim Abruf des letzten Vxs Backup Datums"), e);
				return null;
			}
		}
		#endregion
	}
}
