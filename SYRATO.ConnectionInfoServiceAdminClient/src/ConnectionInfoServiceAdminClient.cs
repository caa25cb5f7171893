/*
 * Forwards each connection-info operation to a remote service that has the same contract as this
 * class. Every public method asks the cached channel factory for a new channel. It passes that
 * channel to ChannelHelper.Execute, with a lambda that calls the matching remote operation, and
 * returns the result unchanged. The TCP factory is built by the injected builder on first use and
 * reused for every later call.
 */
using System.Collections.Generic;
using SYRATO.ConnectionInfoServiceShared;
using SYRATO.ConnectionInfoServiceShared.DataContracts;
using SYRATO.ConnectionInfoServiceShared.OperationContracts;

namespace SYRATO.ConnectionInfoServiceAdminClient_
{
    public class ConnectionInfoServiceAdminClient : IConnectionInfoServiceAdminClient
    {
        readonly ChannelFactoryBuilder _channelFactoryBuilder;
        /// <summary>
        /// The builder is only stored here; no factory is made until an operation first needs one.
        /// </summary>
        public ConnectionInfoServiceAdminClient(ChannelFactoryBuilder channelFactoryBuilder)
        {
            _channelFactoryBuilder = channelFactoryBuilder;
        }

        

        #region IConnectionInfoServiceClient

        public string GetDefaultConnectionString(int applicationId)
        {
            // The argument is captured by the lambda and is sent only when ChannelHelper.Execute
            // runs it on the new channel.
            return ChannelHelper.Execute(ConnectionInfoSvcChannelFactory.CreateChannel(),
                channel => channel.GetDefaultConnectionString(applicationId));
        }

        public string GetConnectionString(string name)
        {
            return ChannelHelper.Execute(ConnectionInfoSvcChannelFactory.CreateChannel(),
                channel => channel.GetConnectionString(name));
        }

        public IEnumerable<ConnectionInfo> GetConnections()
        {
            return ChannelHelper.Execute(ConnectionInfoSvcChannelFactory.CreateChannel(),
                channel => channel.GetConnections());
        }

        public IEnumerable<ConnectionInfo> GetConnectionsByAppId(int applicationId)
        {
            return ChannelHelper.Execute(ConnectionInfoSvcChannelFactory.CreateChannel(),
                channel => channel.GetConnectionsByAppId(applicationId));
        }

        public ConnectionInfo GetConnectionByName(string name)
        {
            return ChannelHelper.Execute(ConnectionInfoSvcChannelFactory.CreateChannel(),
                channel => channel.GetConnectionByName(name));
        }

        public IEnumerable<ConnectionType> GetConnectionTypes()
        {
            return ChannelHelper.Execute(ConnectionInfoSvcChannelFactory.CreateChannel(),
                channel => channel.GetConnectionTypes());
        }

        public bool SetAsDefaultConnection(string name)
        {
            return ChannelHelper.Execute(ConnectionInfoSvcChannelFactory.CreateChannel(),
                channel => channel.SetAsDefaultConnection(name));
        }

        /// <summary>
        /// The ConnectionInfo the service returns for the added or updated entry is handed back as
        /// is.
        /// </summary>
        public ConnectionInfo AddOrUpdateConnection(ConnectionBase connectionBase)
        {
            return ChannelHelper.Execute(ConnectionInfoSvcChannelFactory.CreateChannel(),
                channel => channel.AddOrUpdateConnection(connectionBase));
        }

        public bool DeleteConnection(string name)
        {
            return ChannelHelper.Execute(ConnectionInfoSvcChannelFactory.CreateChannel(),
                channel => channel.DeleteConnection(name));
        }

        public IEnumerable<SqlServerInfo> GetSqlServer()
        {
            return ChannelHelper.Execute(ConnectionInfoSvcChannelFactory.CreateChannel(),
                channel => channel.GetSqlServer());
        }

        public IEnumerable<string> GetSqlDatabases(string connectionString)
        {
            return ChannelHelper.Execute(ConnectionInfoSvcChannelFactory.CreateChannel(),
                channel => channel.GetSqlDatabases(connectionString));
        }

        #endregion 

        /// <summary>
        /// Stays null until first read through the property below; keeping it in a field lets all
        /// operations share one factory.
        /// </summary>
        private System.ServiceModel.ChannelFactory<IConnectionInfoServiceAdminClient> _connectionInfoSvcChannelFactory;
        /// <summary>
        /// The ?? operator builds and stores the factory only while the field is null, so the
        /// builder is asked once and later reads return that same instance.
        /// </summary>
        private System.ServiceModel.ChannelFactory<IConnectionInfoServiceAdminClient> ConnectionInfoSvcChannelFactory => _connectionInfoSvcChannelFactory ??
            (_connectionInfoSvcChannelFactory = _channelFactoryBuilder.GetTcpFactory<IConnectionInfoServiceAdminClient>());
    }
}
