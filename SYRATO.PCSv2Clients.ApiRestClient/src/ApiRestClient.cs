/*
 * Sends named API operations to the configured server as JSON POST requests and, in the generic
 * overload, deserializes the JSON reply into TResult. The constructor builds one RestClient from
 * IConfigAccess.ServerAddress and hands TLS certificate checks to the CertificateCaValidation_
 * callback. Both SendRequest overloads build their request through CreateRequest, run it
 * synchronously and throw on any status other than 200.
 */
using System;
using System.Net;
using SYRATO.PCSv2Clients.SharedContracts.OperationContracts;
using Newtonsoft.Json;
using RestSharp;

namespace SYRATO.PCSv2Clients.ApiRestClient_
{
    public class ApiRestClient : IApiRestClient
    {
        private const string SharedSecret = "<shared-secret>";

        private readonly RestClient _client;

        public ApiRestClient(IConfigAccess configAccess)
        {
            _client = new RestClient(configAccess.ServerAddress)
            {
                RemoteCertificateValidationCallback =
                    CertificateCaValidation_.CertificateValidationCallbacks
                        .IsRemoteCertificateIssuedByTrustedCaOrSyratoServicesCa
            };
        }

        public TResult SendRequest<TResult>(string requestMethod, object objectToSerialize)
        {
            var request = CreateRequest(requestMethod, objectToSerialize);

            var response = _client.Execute(request);

            // Any status other than 200 becomes a plain Exception with RestSharp's error as its
            // inner exception, including a transport failure that leaves no HTTP status.
            if (response.StatusCode != HttpStatusCode.OK) throw new Exception(response.StatusDescription, response.ErrorException);

            return JsonConvert.DeserializeObject<TResult>(response.Content);
        }

        public void SendRequest(string requestMethod, object objectToSerialize)
        {
            var request = CreateRequest(requestMethod, objectToSerialize);

            var response = _client.Execute(request);

            if (response.StatusCode != HttpStatusCode.OK) throw new Exception(response.StatusDescription, response.ErrorException);
        }

        private static RestRequest CreateRequest(string requestMethod, object objectToSerialize)
        {
            var request = new RestRequest("/Api/" + requestMethod, Method.POST, DataFormat.Xml);
            var serializeObject = JsonConvert.SerializeObject(objectToSerialize);
            // The header is a bcrypt hash, cost 4, of the secret followed by the exact JSON body.
            // Because bcrypt adds a random salt, the header differs on every call and can only be
            // checked with a bcrypt verify.
            request.AddHeader("AuthKey", BCrypt.Net.BCrypt.HashPassword(SharedSecret + serializeObject, 4));
            request.AddParameter("application/json", serializeObject, ParameterType.RequestBody);
            return request;
        }
    }
}
