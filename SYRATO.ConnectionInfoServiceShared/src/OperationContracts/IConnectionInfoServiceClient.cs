/*
 * Service contract for looking up connection strings and connection records by application id or
 * by name, and for listing connection types. On a web HTTP endpoint each operation is a POST with
 * JSON in and out, even the ones that take no argument. The default bare body style applies, so a
 * single parameter such as applicationId is sent as the whole request body. The same interface
 * also serves as the channel type for GetTcpFactory.
 */
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Web;
using SYRATO.ConnectionInfoServiceShared.DataContracts;

namespace SYRATO.ConnectionInfoServiceShared.OperationContracts
{
    [ServiceContract]
    public interface IConnectionInfoServiceClient
    {
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "GetDefaultConnectionString", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        string GetDefaultConnectionString(int applicationId);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "GetConnectionString", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        string GetConnectionString(string name);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "GetConnections", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        IEnumerable<ConnectionInfo> GetConnections();

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "GetConnectionsByAppId", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        IEnumerable<ConnectionInfo> GetConnectionsByAppId(int applicationId);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "GetConnectionByName", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ConnectionInfo GetConnectionByName(string name);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "GetConnectionTypes", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        IEnumerable<ConnectionType> GetConnectionTypes();
    }
}
