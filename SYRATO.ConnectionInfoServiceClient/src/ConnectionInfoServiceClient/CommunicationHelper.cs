using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Discovery;
using SYRATO.ApplicationFoundation.Components.ConfigFileIo;
using SYRATO.ConnectionInfoServiceShared;
using SYRATO.ConnectionInfoServiceShared.OperationContracts;

namespace SYRATO.ConnectionInfoServiceClient
{
    /// <summary>
    /// Verbindung zum Verbindungsinformationsdienst: die Adresse steht unter CIS_ServerAddress in der
    /// Konfigurationsdatei des Programms, sonst wird der Dienst per WS-Discovery gesucht.
    /// </summary>
    public class CommunicationHelper
    {
        private const string ServerAddressKey = "CIS_ServerAddress";
        private readonly ConfigFileIo _configFileIo;
        private readonly ConfigAccess _configAccess;
        private readonly ChannelFactoryBuilder _channelFactoryBuilder;
        private ChannelFactory<IConnectionInfoServiceClient> _channelFactory;

        public CommunicationHelper(ConfigFileIo configFileIo)
        {
            _configFileIo = configFileIo;
            _configAccess = new ConfigAccess(configFileIo.Configuration);
            _channelFactoryBuilder = new ChannelFactoryBuilder(_configAccess);
        }

        public EndpointAddress GetServerAddress()
        {
            var serverAddress = _configFileIo.ReadSetting(ServerAddressKey);
            return string.IsNullOrWhiteSpace(serverAddress) ? null : new EndpointAddress(serverAddress);
        }

        /// <summary>
        /// Eine geänderte Adresse gilt ab dem nächsten Aufruf.
        /// </summary>
        public void SaveServerAddress(EndpointAddress endpointAddress)
        {
            _configFileIo.WriteSetting(ServerAddressKey, endpointAddress.Uri.ToString());
            _channelFactory = null;
        }

        public void RemoveServerAddress()
        {
            _configFileIo.RemoveSetting(ServerAddressKey);
            _channelFactory = null;
        }

        /// <summary>
        /// Sucht 3 Sekunden lang alle Verbindungsinformationsdienste mit dem konfigurierten Scope (CIS_Scope).
        /// </summary>
        public IEnumerable<EndpointDiscoveryMetadata> FindAllConnectionInfoServices()
        {
            var criteria = new FindCriteria(typeof (IConnectionInfoServiceClient))
                           {
                               Scopes = {_configAccess.GetDiscoveryUri()},
                               Duration = new TimeSpan(0, 0, 3)
                           };
            var discoveryClient = new DiscoveryClient(new UdpDiscoveryEndpoint());
            var findResponse = discoveryClient.Find(criteria);
            discoveryClient.Close();
            return findResponse.Endpoints;
        }

        public TResult Execute<TResult>(Func<IConnectionInfoServiceClient, TResult> func)
        {
            var channelFactory = _channelFactory ?? (_channelFactory = _channelFactoryBuilder.GetTcpFactory<IConnectionInfoServiceClient>());
            return ChannelHelper.Execute(channelFactory.CreateChannel(), func);
        }
    }
}
