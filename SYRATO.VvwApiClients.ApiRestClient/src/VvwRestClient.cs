/*
 * Sends JSON POST requests to one of two controllers under the server address supplied by
 * IConfigAccess, checking the server certificate through a CA-based validation callback. Every
 * SendRequest overload builds its request through CreateRequest. CreateRequest serializes the
 * payload once and uses that string both as the body and as input to the AuthKey header. Any
 * status other than 200 OK is thrown as an exception carrying the status description. The generic
 * overloads deserialize the response body into TResult.
 */
using System;
using System.Net;
using System.Net.Security;
using BCrypt.Net;
using SYRATO.CertificateCaValidation_;
using Newtonsoft.Json;
using RestSharp;
using SYRATO.VvwApiClients.Contracts.DataContracts;
using SYRATO.VvwApiClients.Contracts.OperationContracts;

namespace SYRATO.VvwApiClients.ApiRestClient
{
    public class VvwRestClient : IVvwRestClient
    {
        private readonly RestClient _client;

        public VvwRestClient(IConfigAccess configAccess)
        {
            // The address is read once here, so the caching and fallback in ConfigAccess fix the
            // base URL for this client's lifetime.
            _client =
                new RestClient(configAccess.ServerAddress)
                {RemoteCertificateValidationCallback = CertificateValidationCallbacks.IsRemoteCertificateIssuedByTrustedCaOrSyratoServicesCa};
        }

        public TResult SendRequest<TResult>(string requestMethod, TargetController targetController)
        {
            // With no payload, a new Guid is serialized as the body, so the body and its AuthKey
            // hash change on every call.
            return SendRequest<TResult>(requestMethod, Guid.NewGuid(), targetController);
        }

        public TResult SendRequest<TResult>(string requestMethod, object objectToSerialize, TargetController targetController)
        {
            var request = CreateRequest(requestMethod, objectToSerialize, targetController);
            var response = _client.Execute(request);
            // Other success codes such as 204 are also thrown as failures here.
            if (response.StatusCode != HttpStatusCode.OK)
            {
                throw new Exception(response.StatusDescription, response.ErrorException);
            }
            return JsonConvert.DeserializeObject<TResult>(response.Content);
        }

        public void SendRequest(string requestMethod, object objectToSerialize, TargetController targetController)
        {
            var request = CreateRequest(requestMethod, objectToSerialize, targetController);
            var response = _client.Execute(request);
            if (response.StatusCode != HttpStatusCode.OK)
            {
                throw new Exception(response.StatusDescription, response.ErrorException);
            }
        }

        private static RestRequest CreateRequest(string requestMethod, object objectToSerialize, TargetController targetController)
        {
            // The method name is appended to the controller prefix, e.g. ApiAdmin plus "GetUsers"
            // gives "/ApiAdmin/GetUsers".
            var request = new RestRequest(GetTargetController(targetController) + requestMethod, Method.POST);
            var serializedObjectString = JsonConvert.SerializeObject(objectToSerialize);
            // The hash covers the fixed prefix plus the exact body text, tying the header to this
            // payload; work factor 4 keeps hashing cheap, and BCrypt's random salt gives a
            // different header each time.
            request.AddHeader("AuthKey", BCrypt.Net.BCrypt.HashPassword("<SHARED_SECRET>" + serializedObjectString, 4));
            request.AddParameter("application/json", serializedObjectString, ParameterType.RequestBody);

            return request;
        }

        private static string GetTargetController(TargetController targetController)
        {
            switch (targetController)
            {
                case TargetController.ApiAdmin:
                    return "/ApiAdmin/";
                case TargetController.Query:
                    return "/Query/";
                default:
                    // Any enum value other than ApiAdmin or Query ends here.
                    throw new NullReferenceException("Der angegebene Controller existiert nicht.");
            }
        }
    }
}
