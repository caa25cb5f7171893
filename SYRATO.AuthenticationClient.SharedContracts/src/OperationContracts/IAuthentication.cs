/*
 * WCF service contract for user authentication data. Every operation is an HTTP POST that returns
 * JSON and is reached at a UriTemplate equal to its method name. Callers can look up a single
 * SyratoUser by username, pin, StuartKey or TCS user id. They can also verify or change a
 * password, resolve batches of JPS keys or RMA Guids to names, and list languages, users, groups
 * and roles. The data types come from two namespaces, so both DataContracts usings are required,
 * and OsaSellezoDto lives in the second one.
 */
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Web;
using SYRATO.AuthenticationClientShared_.DataContracts;
using SYRATO.AuthenticationClientSharedContracts_.DataContracts;

namespace SYRATO.AuthenticationClientShared_.OperationContracts
{
    /// <summary>
    /// Operations that take a single parameter keep the default bare body style, so the request
    /// body is the parameter value itself. The batch lookups accept a collection of keys or Guids.
    /// They return info records that repeat the key fields, CompanyId and ResourceId or the RMA
    /// Guid, so callers can match each result back to its input.
    /// </summary>
    [ServiceContract]
    public interface IAuthentication
    {
        /// <summary>
        /// Returns the SyratoUser for the given username. If there is none, null is returned.
        /// </summary>
        [OperationContract, WebInvoke(Method = "POST", ResponseFormat = WebMessageFormat.Json, UriTemplate = "GetUserById")]
        SyratoUser GetUserById(string username);

        /// <summary>
        /// Returns the SyratoUser for the given Legacy-Pin. If there is none, null is returned.
        /// </summary>
        [OperationContract, WebInvoke(Method = "POST", ResponseFormat = WebMessageFormat.Json, UriTemplate = "GetUserByPin")]
        SyratoUser GetUserByPin(int pin);

        /// <summary>
        /// Returns the SyratoUser for the given legacy StuartKey. If there is none, null is returned.
        /// </summary>
        [OperationContract, WebInvoke(Method = "POST", ResponseFormat = WebMessageFormat.Json, UriTemplate = "GetUserByStuartKey")]
        SyratoUser GetUserByStuartKey(string stuartKey);

        /// <summary>
        /// Returns the SyratoUser for the given TCS-User-ID. If there is none, null is returned.
        /// </summary>
        [OperationContract, WebInvoke(Method = "POST", ResponseFormat = WebMessageFormat.Json, UriTemplate = "GetUserByTcsUserId")]
        SyratoUser GetUserByTcsUserId(System.Guid tcsUserId);

        /// <summary>
        /// The wrapped body style is required here because the bare style accepts only one body
        /// parameter. The JSON request must be an object with username, oldPassword and newPassword
        /// members.
        /// </summary>
        [OperationContract, WebInvoke(Method = "POST",
            ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json,
            UriTemplate = "ChangePassword", BodyStyle = WebMessageBodyStyle.Wrapped)]
        bool ChangePassword(string username, string oldPassword, string newPassword);

        /// <summary>
        /// Also uses the wrapped style because it has two parameters. The JSON body is an object
        /// with username and password members.
        /// </summary>
        [OperationContract, WebInvoke(Method = "POST",
            ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json,
            UriTemplate = "VerifyPassword", BodyStyle = WebMessageBodyStyle.Wrapped)]
        bool VerifyPassword(string username, string password);

        /// <summary>
        /// Gets all Languages in the NAUTH Database 
        /// </summary>
        [OperationContract, WebInvoke(Method = "POST", ResponseFormat = WebMessageFormat.Json, UriTemplate = "GetActiveLanguages")]
        IEnumerable<Language> GetActiveLanguages();

        /// <summary>
        /// Gets JPS Users for given JPS user ids
        /// </summary>
        [OperationContract, WebInvoke(Method = "POST",
            ResponseFormat = WebMessageFormat.Json,
            RequestFormat = WebMessageFormat.Json,
            UriTemplate = "GetJpsResourceInfosByJpsResourceKeys")]
        IEnumerable<JpsResourceInfo> GetJpsResourceInfosByJpsResourceKeys(IEnumerable<JpsResourceKey> jpsResourceKeys);

        /// <summary>
        /// Gets RMA Users for given RMA user ids
        /// </summary>
        [OperationContract, WebInvoke(Method = "POST",
            ResponseFormat = WebMessageFormat.Json,
            RequestFormat = WebMessageFormat.Json,
            UriTemplate = "GetRmaResourceInfosByRmaResourceIds")]
        IEnumerable<RmaResourceInfo> GetRmaResourceInfosByRmaResourceIds(IEnumerable<System.Guid> rmaResourceIds);

        /// <summary>
        /// Gets a list of all users
        /// </summary>
        [OperationContract, WebInvoke(Method = "POST",
            ResponseFormat = WebMessageFormat.Json,
            RequestFormat = WebMessageFormat.Json,
            UriTemplate = "GetUsers")]
        IEnumerable<SyratoUser> GetUsers();

        /// <summary>
        /// Gets a list of all groups
        /// </summary>
        [OperationContract, WebInvoke(Method = "POST",
            ResponseFormat = WebMessageFormat.Json,
	        RequestFormat = WebMessageFormat.Json,
            UriTemplate = "GetGroups")]
        IEnumerable<Group> GetGroups();

        /// <summary>
        /// Gets a group by id
        /// </summary>
	    [OperationContract, WebInvoke(Method = "POST",
            ResponseFormat = WebMessageFormat.Json,
            RequestFormat = WebMessageFormat.Json,
            UriTemplate = "GetGroupById")]
        Group GetGroupById(System.Guid groupId);

        /// <summary>
        /// Gets a list of all roles
        /// </summary>
        [OperationContract, WebInvoke(Method = "POST",
            ResponseFormat = WebMessageFormat.Json,
            UriTemplate = "GetRoles")]
        IEnumerable<Role> GetRoles();

        /// <summary>
        /// Takes no input and returns a single OsaSellezoDto rather than a collection.
        /// </summary>
        [OperationContract, WebInvoke(Method = "POST",
            ResponseFormat = WebMessageFormat.Json,
            UriTemplate = "GetOsaSellezoIds")]
        OsaSellezoDto GetOsaSellezoIds();

        /// <summary>
        /// Takes the license id as the bare request body and answers with a JSON boolean.
        /// </summary>
        [OperationContract, WebInvoke(Method = "POST",
            ResponseFormat = WebMessageFormat.Json,
            UriTemplate = "HasActiveLicense")]
        bool HasActiveLicense(int licenseId);
    }
}
