/*
 * Answers whether any qualifying cash document still has a reset ID of zero, by running one COUNT
 * query and returning true when the count is nonzero.
 */
using System.Data.SqlClient;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries.DatabaseTools;
using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.DataAccess_.QueryHandler.DatabaseTools
{
	public class IsCashTerminalResetNeededQueryHandler : IQueryHandler<IsCashTerminalResetNeededQuery, bool>
	{
		#region Implementation of IQueryHandler<IsCashTerminalResetNeededQuery, bool>

		/// <summary>
		/// Processes the query and delivers a bool.
		/// </summary>
		/// <param name="query">The <see cref="IsCashTerminalResetNeededQuery"/> instance to handle.</param>
		/// <returns>The result of the query: a bool.</returns>
		public bool Handle(IsCashTerminalResetNeededQuery query)
		{
			using (var sqlConnection = new SqlConnection(query.ConnectionString))
			using (var sqlCommand = sqlConnection.CreateCommand())
			{
				// A document counts only if its type is not 40, its terminal is not disabled, and
				// the terminal's company has a contact row with contact ID -10 and a died flag of
				// zero.
				sqlCommand.CommandText = "SELECT COUNT(*) FROM CashDocuments INNER JOIN CashTerminals ON CashDocuments.CaDoTerminalID = CashTerminals.CaTeTerminalID INNER JOIN Company ON CashTerminals.CaTeCompanyID = Company.CompCompId INNER JOIN Ansprechpartner ON Company.CompAddrID = Ansprechpartner.AnspAddrId WHERE (CashDocuments.CaDoResetID = 0) AND (CashDocuments.CaDoDocType <> 40) AND (CashTerminals.CaTeDisabled = 0) AND (Ansprechpartner.AnspContactID = - 10) AND (Ansprechpartner.AnspDied = 0)";
				sqlConnection.Open();

				// COUNT(*) returns an int, so the unboxing cast matches, and any count above zero
				// yields true. Connection or query errors are not caught here and reach the
				// caller.
				return (int)sqlCommand.ExecuteScalar() != 0;
			}
		}

		#endregion
	}
}
