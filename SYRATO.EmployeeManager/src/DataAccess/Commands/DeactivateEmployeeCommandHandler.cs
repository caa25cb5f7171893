/*
 * Marks an employee inactive by setting StafActive to 0 on the Staff rows matching the command's
 * EmployeeId. The row is kept; only the flag changes, in a single statement on a new connection.
 */
using Dapper;
using SYRATO.CQRS.Command;
using SYRATO.EmployeeManager.Contracts.Internals.Commands;
using SYRATO.EmployeeManager.DataAccess.Components;

namespace SYRATO.EmployeeManager.DataAccess.Commands 
{
    /// <summary>
    /// Configurate the DI-Container with <see cref="SYRATO.CQRS.ContainerExtensions.ContainerOptions.ContainerOptions.SingleCommandHandlerInjections"/> for injecting the instance per request.
    /// </summary>
    internal class DeactivateEmployeeCommandHandler : ICommandHandler<DeactivateEmployeeCommand>
    {
        private readonly ISqlConnectionFactory _sqlConnectionFactory;

        public DeactivateEmployeeCommandHandler(ISqlConnectionFactory sqlConnectionFactory)
        {
            _sqlConnectionFactory = sqlConnectionFactory;
        }

        /// <exception cref="System.Exception"></exception>
        public void Execute(DeactivateEmployeeCommand command)
        {
            // The filter uses only StafStaffID, so every Staff row with that id is updated; no
            // matching row is not reported.
            var updateStatement = @"UPDATE [dbo].[Staff] SET StafActive = 0 WHERE  StafStaffID = @employeeId";

            using (var sqlConnection = _sqlConnectionFactory.GetOpenSqlConnection())
            {
                sqlConnection.Execute(updateStatement, new { employeeId = command.EmployeeId });
            }
        }
        
    }
    
}
