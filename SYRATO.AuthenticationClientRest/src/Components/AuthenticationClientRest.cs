/*
 * Implements IAuthentication by turning each call into a JSON POST to a resource named after the
 * interface method, relative to the endpoint given at construction. Every public method goes
 * through SendRequest. SendRequest serializes the single argument with Newtonsoft.Json as the
 * body, runs the request synchronously on the shared RestClient and deserializes the reply into
 * the requested type. Any status other than 200 OK raises an Exception. ChangePassword and
 * VerifyPassword read their boolean out of a wrapper property, while the other methods take the
 * body as it is.
 */
using System;
using System.Collections.Generic;
using System.Net;
using SYRATO.AuthenticationClientRest.DataContracts;
using SYRATO.AuthenticationClientRest.OperationContracts;
using Newtonsoft.Json;
using RestSharp;

namespace SYRATO.AuthenticationClientRest.Components
{
    public class AuthenticationClientRest : IAuthentication
    {
        /// <summary>
        /// The one RestClient that every request reuses; it is created once and holds the base
        /// endpoint.
        /// </summary>
        readonly RestClient _client;
        public AuthenticationClientRest(Uri endpointUri)
        {
            _client = new RestClient(endpointUri);
        }

        /// <summary>
        /// requestMethod becomes the resource path, and every caller passes an IAuthentication
        /// method name through nameof, so GetRoles posts to "GetRoles" under the endpoint. The
        /// argument is serialized whole: a string becomes a JSON string literal and a Guid a quoted
        /// string, not a wrapped object.
        /// </summary>
        private TResult SendRequest<TResult>(string requestMethod, object objectToSerialize)
        {
            var request = new RestRequest(requestMethod, Method.POST);
            var serializedDataContract = JsonConvert.SerializeObject(objectToSerialize);
            // Passing a content type as the name with ParameterType.RequestBody makes RestSharp
            // send the serialized text as the raw body with that content type.
            request.AddParameter("application/json", serializedDataContract, ParameterType.RequestBody);

            var response = _client.Execute(request);
            // Only 200 counts as success, so 201, 204 or any error code throws. A transport
            // failure also leaves the status not OK, and its ErrorException becomes the inner
            // exception.
            if (response.StatusCode != HttpStatusCode.OK)
            {
                throw new Exception(response.StatusDescription, response.ErrorException);
            }

            // A JSON null body yields null for reference result types such as SyratoUser.
            return JsonConvert.DeserializeObject<TResult>(response.Content);
        }

        public SyratoUser GetUserById(string username)
        {
            return SendRequest<SyratoUser>(nameof(IAuthentication.GetUserById), username);
        }

        public SyratoUser GetUserByTcsUserId(Guid tcsUserId)
        {
            return SendRequest<SyratoUser>(nameof(IAuthentication.GetUserByTcsUserId), tcsUserId);
        }

        public bool ChangePassword(string username, string oldPassword, string newPassword)
        {
            // The anonymous object serializes to
            // {"username":...,"oldPassword":...,"newPassword":...}, so renaming these parameters
            // changes the JSON property names.
            var request = new
            {
                username,
                oldPassword,
                newPassword
            };
            // Deserializing to dynamic gives a JObject, and Value unwraps the ChangePasswordResult
            // token to its bool; a reply without that property fails at run time.
            var response = SendRequest<dynamic>(nameof(IAuthentication.ChangePassword), request);
            return response.ChangePasswordResult.Value;
        }

        public bool VerifyPassword(string username, string password)
        {
            var request = new
            {
                username,
                password
            };
            // Expects a body shaped like {"VerifyPasswordResult": true}, the same as
            // ChangePassword.
            var response = SendRequest<dynamic>(nameof(IAuthentication.VerifyPassword), request);
            return response.VerifyPasswordResult.Value;
        }

        public IEnumerable<Language> GetActiveLanguages()
        {
            // SendRequest always posts a body, so a new Guid is serialized here and each call
            // sends a different value.
            return SendRequest<IEnumerable<Language>>(nameof(IAuthentication.GetActiveLanguages), Guid.NewGuid());
        }

        public IEnumerable<SyratoUser> GetUsers()
        {
            return SendRequest<IEnumerable<SyratoUser>>(nameof(IAuthentication.GetUsers), Guid.NewGuid());
        }

        public IEnumerable<Group> GetGroups()
        {
            return SendRequest<IEnumerable<Group>>(nameof(IAuthentication.GetGroups), Guid.NewGuid());
        }

        public Group GetGroupById(Guid groupId)
        {
            return SendRequest<Group>(nameof(IAuthentication.GetGroupById), groupId);
        }

        public IEnumerable<Role> GetRoles()
        {
            return SendRequest<IEnumerable<Role>>(nameof(IAuthentication.GetRoles), Guid.NewGuid());
        }

        public OsaSellezoDto GetOsaSellezoIds()
        {
            return SendRequest<OsaSellezoDto>(nameof(IAuthentication.GetOsaSellezoIds), Guid.NewGuid());
        }

        /// <summary>
        /// The keys go out as a JSON array of objects holding CompanyId and ResourceId.
        /// </summary>
        public IEnumerable<JpsResourceInfo> GetJpsResourceInfosByJpsResourceKeys(IEnumerable<JpsResourceKey> jpsResourceKeys)
        {
            return SendRequest<IEnumerable<JpsResourceInfo>>(nameof(IAuthentication.GetJpsResourceInfosByJpsResourceKeys), jpsResourceKeys);
        }

        public SyratoUser GetUserByPin(int pin)
        {
            return SendRequest<SyratoUser>(nameof(IAuthentication.GetUserByPin), pin);
        }

        public SyratoUser GetUserByStuartKey(string stuartKey)
        {
            return SendRequest<SyratoUser>(nameof(IAuthentication.GetUserByStuartKey), stuartKey);
        }

        /// <summary>
        /// Unlike the password methods, the body is deserialized straight into bool, so a bare true
        /// or false is expected.
        /// </summary>
        public bool HasActiveLicense(int licenseId)
        {
            return SendRequest<bool>(nameof(IAuthentication.HasActiveLicense), licenseId);
        }

        public IEnumerable<RmaResourceInfo> GetRmaResourceInfosByRmaResourceIds(IEnumerable<Guid> rmaResourceIds)
        {
            return SendRequest<IEnumerable<RmaResourceInfo>>(nameof(IAuthentication.GetRmaResourceInfosByRmaResourceIds), rmaResourceIds);
        }
    }
}
