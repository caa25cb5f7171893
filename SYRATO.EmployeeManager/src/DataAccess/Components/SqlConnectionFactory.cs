/*
 * Hands out a new, already opened SqlConnection built from the configured connection string on
 * every call. The caller owns the connection and must dispose it, as the handlers do with using
 * blocks.
 */
using SYRATO.EmployeeManager.Contracts.DataContracts;
using System;
using System.Data.SqlClient;

namespace SYRATO.EmployeeManager.DataAccess.Components
{
    /// <summary>
    /// Configurate the DI-Container with <see cref="SYRATO.CQRS.ContainerExtensions.ContainerOptions.ContainerOptions.SingleCommandHandlerInjections"/> for injecting the instance per request.
    /// </summary>
    internal class SqlConnectionFactory : ISqlConnectionFactory
    {
        private readonly DataAccessConfigurationSql _dataAccessConfigurationSql;

        public SqlConnectionFactory(DataAccessConfigurationSql dataAccessConfigurationSql)
        {
            _dataAccessConfigurationSql = dataAccessConfigurationSql;
        }

        public SqlConnection GetOpenSqlConnection()
        {
            // A blank or missing connection string fails here with ArgumentNullException, before
            // any connection is attempted.
            if (string.IsNullOrWhiteSpace(_dataAccessConfigurationSql.ConnectionString))
                throw new ArgumentNullException(nameof(DataAccessConfigurationSql.ConnectionString));

            var connection = new SqlConnection(_dataAccessConfigurationSql.ConnectionString);
            // Opened here, so callers can start a transaction or run queries immediately.
            connection.Open();

            return connection;
        }
    }
}
