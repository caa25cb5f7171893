/*
 * Extends the client contract with operations that change connections and with SQL Server queries,
 * so a channel of this type offers both sets. The WebInvoke attributes only take effect on a web
 * HTTP endpoint, where each operation is a JSON POST to its UriTemplate. They do not change calls
 * made through the NetTcp binding from ChannelFactoryBuilder.
 */
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Web;
using SYRATO.ConnectionInfoServiceShared.DataContracts;

namespace SYRATO.ConnectionInfoServiceShared.OperationContracts
{
    [ServiceContract]
    public interface IConnectionInfoServiceAdminClient : IConnectionInfoServiceClient
    {
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SetAsDefaultConnection", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        bool SetAsDefaultConnection(string name);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "AddOrUpdateConnection", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ConnectionInfo AddOrUpdateConnection(ConnectionBase connectionBase);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "DeleteConnection", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        bool DeleteConnection(string name);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "GetSqlServer", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        IEnumerable<SqlServerInfo> GetSqlServer();

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "GetSqlDatabases", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        IEnumerable<string> GetSqlDatabases(string connectionString);
    }
}
