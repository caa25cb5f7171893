/*
 * Fetches connection strings and connection records from a remote connection-info service over a
 * TCP channel. The channel factory is built on first use and then reused, while each call opens a
 * new channel and passes it to ChannelHelper.Execute along with the operation to run. The two
 * connection-string lookups first check static, process-wide MemoryCaches and store non-null
 * replies for 15 minutes. The listing and record lookups are never cached and reach the service on
 * every call.
 */
using System;
using System.Collections.Generic;
using SYRATO.ConnectionInfoServiceShared;
using SYRATO.ConnectionInfoServiceShared.DataContracts;
using SYRATO.ConnectionInfoServiceShared.OperationContracts;
using System.Runtime.Caching;
using System.ServiceModel;
using SYRATO.ConnectionInfoServiceShared;

namespace SYRATO.ConnectionInfoServiceClient
{
    /// <summary>
    /// Implements the same contract it calls remotely, so each method forwards its arguments
    /// unchanged to the matching service operation.
    /// </summary>
    public class ConnectionInfoServiceClient : IConnectionInfoServiceClient
    {
        readonly ChannelFactoryBuilder _channelFactoryBuilder;
        private ChannelFactory<IConnectionInfoServiceClient> _connectionInfoSvcChannelFactory;

        /// <summary>
        /// Built on first access and then reused by every method; the builder is only consulted
        /// then.
        /// </summary>
        private ChannelFactory<IConnectionInfoServiceClient> ConnectionInfoSvcChannelFactory => _connectionInfoSvcChannelFactory ??
               (_connectionInfoSvcChannelFactory = _channelFactoryBuilder.GetTcpFactory<IConnectionInfoServiceClient>());

        /// <summary>
        /// initializes ConnectionInfoServiceClient
        /// </summary>
        /// <param name="channelFactoryBuilder">builds the channel factory used to reach ConnectionInfoService</param>
        public ConnectionInfoServiceClient(ChannelFactoryBuilder channelFactoryBuilder)
        {
            _channelFactoryBuilder = channelFactoryBuilder;
        }
        /// <summary>
        /// Static, so one cache is shared by every instance in the process; the key is the decimal
        /// text of applicationId, e.g. 42 gives "42".
        /// </summary>
        private static readonly MemoryCache ConnectionStringCacheByDatabaseType = new MemoryCache("ConnectionStringCacheByDatabaseType");
        public string GetDefaultConnectionString(int applicationId)
        {
            var cachedResult = ConnectionStringCacheByDatabaseType.Get(applicationId.ToString()) as string;
            // An empty or whitespace-only cached value counts as a miss, so the service is queried
            // again.
            if (!string.IsNullOrWhiteSpace(cachedResult))
                return cachedResult;
            var results =
                ChannelHelper.Execute<IConnectionInfoServiceClient, string>(
                    ConnectionInfoSvcChannelFactory.CreateChannel(),
                    channel => channel.GetDefaultConnectionString(applicationId));
            // MemoryCache.Add keeps an existing entry under the same key and does not replace it.
            // A null reply is not cached (MemoryCache rejects null values).
            if (results != null) ConnectionStringCacheByDatabaseType.Add(applicationId.ToString(), results, DateTimeOffset.Now.AddMinutes(15));
            // The entry expires 15 minutes after insertion, whether or not it is read in between.
            return results;
        }

        /// <summary>
        /// Static and shared like the cache above, but keyed by the name exactly as given; a null
        /// name makes MemoryCache.Get throw before any service call.
        /// </summary>
        private static readonly MemoryCache ConnectionStringCacheByName = new MemoryCache("ConnectionStringCacheByName");
        public string GetConnectionString(string name)
        {
            var cachedResult = ConnectionStringCacheByName.Get(name) as string;
            if (!string.IsNullOrWhiteSpace(cachedResult))
                return cachedResult;
            var results =
                ChannelHelper.Execute<IConnectionInfoServiceClient, string>(
                    ConnectionInfoSvcChannelFactory.CreateChannel(),
                    channel => channel.GetConnectionString(name));
            if (results != null) ConnectionStringCacheByName.Add(name, results, DateTimeOffset.Now.AddMinutes(15));
            return results;
        }
        /// <summary>
        /// Every call here and below opens a new channel and reaches the service, since no result
        /// is cached.
        /// </summary>
        public IEnumerable<ConnectionInfo> GetConnections()
        {
            return ChannelHelper.Execute<IConnectionInfoServiceClient, IEnumerable<ConnectionInfo>>(
                    ConnectionInfoSvcChannelFactory.CreateChannel(),
                    channel => channel.GetConnections());
        }

        public IEnumerable<ConnectionInfo> GetConnectionsByAppId(int applicationId)
        {
            return ChannelHelper.Execute<IConnectionInfoServiceClient, IEnumerable<ConnectionInfo>>(
                ConnectionInfoSvcChannelFactory.CreateChannel(),
                channel => channel.GetConnectionsByAppId(applicationId));
        }

        public ConnectionInfo GetConnectionByName(string name)
        {
            return ChannelHelper.Execute<IConnectionInfoServiceClient, ConnectionInfo>(
                ConnectionInfoSvcChannelFactory.CreateChannel(),
                channel => channel.GetConnectionByName(name));
        }

        public IEnumerable<ConnectionType> GetConnectionTypes()
        {
            return ChannelHelper.Execute<IConnectionInfoServiceClient, IEnumerable<ConnectionType>>(
                ConnectionInfoSvcChannelFactory.CreateChannel(),
                channel => channel.GetConnectionTypes());
        }
    }
}
