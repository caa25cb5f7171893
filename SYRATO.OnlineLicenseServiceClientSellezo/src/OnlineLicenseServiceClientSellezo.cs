/*
 * Sends each license-service operation as an HTTP POST through one RestClient per instance and
 * turns the JSON reply back into a result. Each public method passes its own name and its argument
 * to SendRequest, which calls GetResponse. GetResponse builds the route, serializes the argument
 * once, signs that exact JSON into an AuthKey header and executes the request. Any status other
 * than 200 becomes an exception. Otherwise the body is deserialized either to the requested type
 * or to a string, which void methods discard.
 */
using System;
using SYRATO.LicensingContracts_;
using SYRATO.OlsSyncClient.SharedContracts.OperationContracts;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using SYRATO.SELLEZO.SharedContracts_.DataContracts.TSE;
using Newtonsoft.Json;
using RestSharp;
using System.Collections.Generic;
using System.Net;

namespace SYRATO.SELLEZO.OnlineLicenseServiceClientSellezo_
{
    public class OnlineLicenseServiceClientSellezo : IOnlineLicenseServiceSellezo
    {
        /// <summary>
        /// The key generator and the password prefix are only used together, in GetResponse, to
        /// compute the AuthKey header for each request body.
        /// </summary>
        private readonly IAuthKeyGenerator _authKeyGenerator;
        private readonly RestClient _client;
        private readonly string _passwordPrefix;

        /// <summary>
        /// The server address and password prefix are read once here, so configuration changes made
        /// after construction never reach this instance; since ModuleInit registers it as a
        /// singleton, that lasts for the container's lifetime.
        /// </summary>
        public OnlineLicenseServiceClientSellezo(IOnlineLicenseServiceConfigReader olsClientConfigReader, IAuthKeyGenerator authKeyGenerator)
        {
            _client = new RestClient(olsClientConfigReader.ServerAddress);
            _passwordPrefix = olsClientConfigReader.PasswordPrefix;
            _authKeyGenerator = authKeyGenerator;
        }

        /// <summary>
        /// Deserializes the body of a 200 response into TResult; for example, TestOlsConnection
        /// gets true from a body of true. Status and transport errors are thrown by GetResponse
        /// before deserialization is reached.
        /// </summary>
        private TResult SendRequest<TResult>(string requestMethod, object objectToSerialize) where TResult : new()
        {
            return JsonConvert.DeserializeObject<TResult>(GetResponse(requestMethod, objectToSerialize).Content);
        }

        /// <summary>
        /// Reads the reply as a JSON string. Void operations call this too and ignore the result,
        /// so a reply body that cannot be deserialized to a string still makes them throw.
        /// </summary>
        private string SendRequest(string requestMethod, object objectToSerialize)
        {
            return JsonConvert.DeserializeObject<string>(GetResponse(requestMethod, objectToSerialize).Content);
        }

        private IRestResponse GetResponse(string requestMethod, object objectToSerialize)
        {
            // The route is the caller's method name, so renaming a public method changes the URL
            // it posts to; GetSignedLicensePackage posts to the server address plus
            // /License/GetSignedLicensePackage.
            var request = new RestRequest("/License/" + requestMethod, Method.POST);
            // Serialized once and reused for both the signature and the body, so the AuthKey is
            // computed over exactly the text the server receives.
            var requestJson = JsonConvert.SerializeObject(objectToSerialize);
            request.AddHeader("AuthKey", _authKeyGenerator.GetAuthKey(_passwordPrefix, requestJson));
            request.AddParameter("application/json", requestJson, ParameterType.RequestBody);
            var response = _client.Execute(request);
            // Only 200 counts as success, so 204 or any other 2xx also throws. A failed connection
            // leaves StatusCode at zero in RestSharp, so it lands here too, with the transport
            // error in ErrorException.
            if (response.StatusCode != HttpStatusCode.OK)
            {
                // The message is the status description and the inner exception is any transport
                // error, which may be null.
                throw new Exception(response.StatusDescription, response.ErrorException);
            }

            return response;
        }

        public SignedLicensePackageDto GetSignedLicensePackage(OsaSellezoDto osaSellezoDto)
        {
            return SendRequest<SignedLicensePackageDto>(nameof(GetSignedLicensePackage), osaSellezoDto);
        }

        #region
        public RegistrationStatus RegisterSellezoLicenseServer(RegistrationDto registrationDto)
        {
            return SendRequest<RegistrationStatus>(nameof(RegisterSellezoLicenseServer), registrationDto);
        }
        public bool TransmitSystemInformation(CustomerSystemInformationDto customerSystemInfo)
        {
            return SendRequest<bool>(nameof(TransmitSystemInformation), customerSystemInfo);
        }

        public bool TransmitBasicSystemInformation(CustomerBasicSystemInformationDto customerSystemInfo)
        {
            return SendRequest<bool>(nameof(TransmitBasicSystemInformation), customerSystemInfo);
        }


        public string GetClientsHash(OsaSellezoDto osaSellezoDto)
        {
            // Returns the server's JSON string reply as deserialized, which is null if the body is
            // JSON null.
            return SendRequest(nameof(GetClientsHash), osaSellezoDto);
        }

        public void TransmitClientsWithoutSellezo(UpdateCustomerInfoDto updateCustomerInfoDto)
        {
            SendRequest(nameof(TransmitClientsWithoutSellezo), updateCustomerInfoDto);
        }

        [Obsolete]
        public void TransmitClientWithSyratoSoftwareDifferences(ClientWithSyratoSoftwareDifferencesDto clientWithSyratoSoftwareDifferencesDto)
        {
            SendRequest(nameof(TransmitClientWithSyratoSoftwareDifferences), clientWithSyratoSoftwareDifferencesDto);
        }
        public void TransmitClientWithOsa(ClientWithOsa clientWithOsa)
        {
            SendRequest(nameof(TransmitClientWithOsa), clientWithOsa);
        }

        public void TransmitAdminUserUsageInfo(AdminUserUsageInfo adminUserUsageInfo)
        {
            SendRequest(nameof(TransmitAdminUserUsageInfo), adminUserUsageInfo);
        }

        public void TransmitDatabaseBackupMessage(DatabaseBackupInfo backupInfo)
        {
            SendRequest(nameof(TransmitDatabaseBackupMessage), backupInfo);
        }
        public void TransmitDatabaseBackupInformations(SqlMaintenanceInformationsDto maintenanceInformations)
        {
            SendRequest(nameof(TransmitDatabaseBackupInformations), maintenanceInformations);
        }

        public void TransmitSellezoErrorInfoMessage(SellezoErrorInfo sellezoErrorInfo)
        {
            SendRequest(nameof(TransmitSellezoErrorInfoMessage), sellezoErrorInfo);
        }

        public void TransmitEmptyDatabaseNameInfo(EmptyDatebaseNameInfo emptyDatebaseNameInfo)
        {
            SendRequest(nameof(TransmitEmptyDatabaseNameInfo), emptyDatebaseNameInfo);
        }

        public void TransmitSqlServerDnsResolveError(SqlServerDnsResolveFailtureInfo sqlServerDnsResolveFailtureInfo)
        {
            SendRequest(nameof(TransmitSqlServerDnsResolveError), sqlServerDnsResolveFailtureInfo);
        }

        public void TransmitDidUdpBroadcastAnswer(OsaSellezoMachineVersionDto osaSellezoMachineVersionDto)
        {
            SendRequest(nameof(TransmitDidUdpBroadcastAnswer), osaSellezoMachineVersionDto);
        }

        public void TransmitBackupUpdateReadyStatus(SqlUpdateReadyDto sqlUpdateReadyDto)
        {
            SendRequest(nameof(TransmitBackupUpdateReadyStatus), sqlUpdateReadyDto);
        }

        public void TransmitDifferingSellezoIds(DifferingSellezoIds differingSellezoIds)
        {
            SendRequest(nameof(TransmitDifferingSellezoIds), differingSellezoIds);
        }

        public void TransmitAcceptanceProtocol(AcceptanceProtocol acceptanceProtocol)
        {
            SendRequest(nameof(TransmitAcceptanceProtocol), acceptanceProtocol);
        }
        #endregion

        public void TransmitConvertedLicenses(LicensePackageDto licensePackage)
        {
            SendRequest(nameof(TransmitConvertedLicenses), licensePackage);
        }

        public bool GetUseOldLicenseMethod(OsaSellezoDto osaSellezoDto)
        {
            return SendRequest<bool>(nameof(GetUseOldLicenseMethod), osaSellezoDto);
        }

        public string GetCustomerCountry(OsaSellezoDto osaSellezoDto)
        {
            return SendRequest(nameof(GetCustomerCountry), osaSellezoDto);
        }

        public void TransmitCustomerSystemConfiguration(CustomerSystemConfigurationDto customerSystemConfigurationDto)
        {
            SendRequest(nameof(TransmitCustomerSystemConfiguration), customerSystemConfigurationDto);
        }

        public bool TransmitInstallReport(CustomerInstallReportData reportData)
        {
            return SendRequest<bool>(nameof(TransmitInstallReport), reportData);
        }

        public bool TestOlsConnection()
        {
            // The operation needs no payload, so the literal true is sent and signed like any
            // other body; the server's boolean reply is the result.
            return SendRequest<bool>(nameof(TestOlsConnection), true);
        }

        /// <summary>
        /// The sequence is enumerated once, while it is serialized into a JSON array, before the
        /// request is sent.
        /// </summary>
        public void TransmitTseArchiveProtocols(IEnumerable<TseArchiveProtocolDto> tseArchiveProtocols)
        {
            SendRequest(nameof(TransmitTseArchiveProtocols), tseArchiveProtocols);
        }

        public void TransmitAvailableUpdatesInfo(AvailableUpdatesInfo availableUpdatesInfo)
        {
            SendRequest(nameof(TransmitAvailableUpdatesInfo), availableUpdatesInfo);
        }

        public void TransmitCustomerEmailAddresses(CustomerEmails customerEmails)
        {
            SendRequest(nameof(TransmitCustomerEmailAddresses), customerEmails);
        }
    }
}
