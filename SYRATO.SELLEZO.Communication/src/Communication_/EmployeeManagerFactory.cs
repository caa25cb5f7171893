/*
 * Creates an SQL-backed employee manager. It fetches the default connection string from the
 * connection info admin service over a pipe channel, which Execute closes afterwards, and passes
 * it to the library's EmployeeManagerFactory.
 */
using SYRATO.EmployeeManager;
using SYRATO.EmployeeManager.Contracts.DataContracts;
using SYRATO.ConnectionInfoServiceShared.OperationContracts;

namespace SYRATO.SELLEZO.Communication_
{
    public class EmployeeManagerFactory : IEmployeeManagerFactory
    {
        public IManager CreateManager()
        {
            var defaultConnectionStringService = ChannelFactoryBuilder.GetPipeFactory<IConnectionInfoServiceAdminClient>(ServiceAddresses.ConnectionInfoServiceAdminPipeClient);
            var proxy = defaultConnectionStringService.CreateChannel();
            var connectionString = proxy.Execute(x => ((IConnectionInfoServiceClient)x).GetDefaultConnectionString(9000));
            var employeeManagerConfiguration = new DataAccessConfigurationSql {ConnectionString = connectionString};
            // global:: is needed because this class has the same simple name as the library
            // factory it calls.
            return new global::SYRATO.EmployeeManager.EmployeeManagerFactory()
                .UseDataAccessSql(employeeManagerConfiguration)
                .CreateEmployeeManager();
        }
    }
}
