using System;
using System.Data;
using System.Data.SqlClient;
using Common.Logging;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries.DatabaseTools;
using SYRATO.SELLEZO.OperationContracts_.CQRS;


namespace SYRATO.SELLEZO.DataAccess_.QueryHandler.DatabaseTools
{
	/// <summary>
	/// This class holds the logic for the <see cref="GetDatabaseSizeQuery"/> query.
	/// </summary>
	internal class GetDatabaseSizeQueryHandler : IQueryHandler<GetDatabaseSizeQuery, string>
	{
		readonly ILog _log = LogManager.GetLogger<GetDatabaseSizeQueryHandler>();

		#region Implementation of IQueryHandler<GetDatabaseSizeQuery, string>

		/// <summary>
		/// Processes the query and delivers the database size.
		/// </summary>
		/// <param name="query">The <see cref="GetDatabaseSizeQuery"/> instance to handle.</param>
		/// <returns>The result of the query: the database size.</returns>
		public string Handle(GetDatabaseSizeQuery query)
		{
			try
			{
				var connectionString = new SqlConnectionStringBuilder(query.ConnectionString);
				using (var sqlConnection = new SqlConnection(connectionString.ConnectionString))
				{
					var sda = new SqlDataAdapter();
					var ds = new DataSet();

					// sp_spaceused with no arguments reports on the database named in the
					// connection string, so the size always belongs to that catalog.
					sda.SelectCommand = new SqlCommand("sp_spaceused", sqlConnection) { CommandType = CommandType.StoredProcedure };
					sda.Fill(ds);

					// Column 1 of the first result set is the size as text with its unit, such as
					// "512.00 MB", and it is passed on unparsed.
					return ds.Tables[0].Rows[0].ItemArray[1].ToString();
				}
			}
			catch (Exception e)
			{
				// Any failure, including a missing table or row, is logged as a warning and gives
				// an empty string instead of a size.
				_log.Warn(m => m("Fehler beim bestimmen der Datenbankgröße."), e);
				return string.Empty;
			}
		}

		#endregion
	}
}
