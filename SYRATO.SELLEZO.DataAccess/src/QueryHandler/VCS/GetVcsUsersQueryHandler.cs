/*
 * Lists active staff as VcsUserDto records from the database given for 9000. The SELECT is built
 * at run time so that a TCS employee id column is read only where the Staff table has it.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using Dapper;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries.VCS;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.OperationContracts_.Server.ConnectionManager;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.SELLEZO.DataAccess_.QueryHandler.VCS
{
    // ReSharper disable once UnusedType.Global
    internal class GetVcsUsersQueryHandler : IQueryHandler<GetVcsUsersQuery, IReadOnlyList<VcsUserDto>>
    {
        private readonly IConnectionInfoService _connectionInfoService;

        public GetVcsUsersQueryHandler(IConnectionInfoService connectionInfoService)
        {
            _connectionInfoService = connectionInfoService;
        }
        public IReadOnlyList<VcsUserDto> Handle(GetVcsUsersQuery query)
        {
            using (var connection = new SqlConnection(_connectionInfoService.GetDefaultConnectionString(9000)))
            {
                const string checkTCSgui = "SELECT COL_LENGTH('Staff', 'StafTCSEmployeeGUI')";
                // COL_LENGTH returns NULL when the column does not exist, so HasValue serves as an
                // existence check; the probe always yields one row, which Single requires.
                var checkTCSguiResult = connection.Query<int?>(checkTCSgui).Single();
                var checkTCSguiSucceeded = checkTCSguiResult.HasValue;

                var sqlStatement = new StringBuilder();
                sqlStatement.AppendLine("SELECT Staff.StafStaffID as Id");
                // Name is the trimmed signature, falling back to StafShortName: a signature of '
                // ' trims to '', NULLIF turns that into NULL, and ISNULL then picks the short
                // name.
                sqlStatement.AppendLine(", ISNULL(NULLIF(LTRIM(RTRIM(Staff.StafSignature)), '')");
                sqlStatement.AppendLine(", Staff.StafShortName) as Name");
                sqlStatement.AppendLine(", Company.CompDescription1 as Company");
                sqlStatement.AppendLine(", Staff.StafStaffNr as EmployeeNumber");
                // Without the column, TcsEmployeeId is not selected and keeps its default in each
                // DTO.
                if (checkTCSguiSucceeded)
                {
                    sqlStatement.AppendLine(", Staff.StafTCSEmployeeGUI as TcsEmployeeId");
                }
                sqlStatement.AppendLine("FROM Staff ");
                sqlStatement.AppendLine("INNER JOIN Company ON Staff.StafCompId = Company.CompCompId ");
                sqlStatement.AppendLine("INNER JOIN Ansprechpartner ON Company.CompAddrID = Ansprechpartner.AnspAddrId ");
                // Keeps only rows with AnspContactID -10, AnspDied 0, a positive StafStaffID and
                // StafActive 1; "- 10" parses as the number -10.
                sqlStatement.AppendLine("WHERE (Ansprechpartner.AnspContactID = - 10) AND (Ansprechpartner.AnspDied = 0) AND (Staff.StafStaffID > 0) AND (Staff.StafActive = 1)");
                var sql = sqlStatement.ToString();

                return connection.Query<VcsUserDto>(sql).ToArray();
            }
        }
    }
}
