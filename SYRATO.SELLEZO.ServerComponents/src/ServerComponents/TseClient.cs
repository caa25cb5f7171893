/*
 * Archives one day of TSE export data at a time for every active cash terminal that has a TSE
 * configuration, but only when the system is in Germany. Terminals are joined to configurations by
 * company. For each pair, every day from the last archive date (or the TSE start date) through
 * yesterday is fetched. GetTseData asks GetToken for a bearer token, requests the day's export
 * from the configured REST endpoint and decodes the Base64 body. ArchiveTseData zips those bytes
 * into a single-entry archive, stores it with AddTseDataCommand and records a protocol entry. The
 * protocol list is shared: GetTseData also appends entries to it for days the API reports as
 * empty.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Common.Logging;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands.TSE;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries.TSE;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries.VCS;
using SYRATO.SELLEZO.OperationContracts_;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.OperationContracts_.Server;
using SYRATO.SELLEZO.SharedContracts_.DataContracts.TSE;
using MoreLinq;
using Newtonsoft.Json;
using RestSharp;
using RestSharp.Authenticators;

namespace SYRATO.SELLEZO.ServerComponents_
{
    public class TseClient : ITseClient
    {
        private readonly IQueryProcessor _queryProcessor;
        private readonly ICommandProcessor _commandProcessor;
        private readonly IEvsaNex _evsaNex;
        private readonly ILog _log = LogManager.GetLogger<TseClient>();

        public TseClient(IQueryProcessor queryProcessor, ICommandProcessor commandProcessor,
            IEvsaNex evsaNex)
        {
            _queryProcessor = queryProcessor;
            _commandProcessor = commandProcessor;
            _evsaNex = evsaNex;
        }

        public IReadOnlyList<TseArchiveProtocolDto> ArchiveTseData()
        {
            // Outside Germany the result is null, which callers can tell apart from an empty list.
            var isInGermany = _queryProcessor.Process(new CheckIfVcsIsInGermanyQuery());

            if (!isInGermany)
                return null;

            var cashTerminalDetails = _queryProcessor.Process(
                new GetActiveCashTerminalDetailsQuery());

            var tseConfigurations = _queryProcessor.Process(
                new GetTseConfigurationsQuery());

            if (tseConfigurations == null || !tseConfigurations.Any())
            {
                _log.Trace(m => m("Keine TSE Konfiguration gefunden."));
                // Null means no configuration exists at all, while the empty list returned further
                // down means configurations exist but no active terminal matched.
                return null;
            }

            // This is an inner join on CompanyId, so terminals without a configuration are
            // dropped. Each terminal is paired with every configuration of its company: two
            // configurations and three terminals give six pairs.
            var tseInformation = cashTerminalDetails.Join(tseConfigurations,
                details => details.CompanyId,
                settings => settings.CompanyId,
                (details, settings) => new TseConfigurationWithCashTerminalSerialNumber
                {
                    CompanyId = details.CompanyId,
                    SerialNumber = details.SerialNumber,
                    TseConfiguration = settings.TseConfiguration,
                    TseFccInformation = settings.TseFccInformation,
                    TseInformation = settings.TseInformation,
                    TseSerialNo = settings.TseSerialNo
                }).ToList();

            var tseArchiveProtocols = new List<TseArchiveProtocolDto>();

            if (!tseInformation.Any())
            {
                _log.Trace(m => m("Keine aktive Kasse mit TSE Konfiguration gefunden."));
                return tseArchiveProtocols;
            }

            foreach (var tseConfigurationWithCashTerminalSerialNumber in tseInformation)
            {
                var lastTseArchive = _queryProcessor.Process(
                    new GetLastTseArchiveDateQuery(tseConfigurationWithCashTerminalSerialNumber.CompanyId,
                        tseConfigurationWithCashTerminalSerialNumber.SerialNumber));

                // DateTime.MinValue is how the query signals that this terminal has no stored
                // archive yet.
                if (lastTseArchive == DateTime.MinValue)
                {
                    _log.Trace(m =>
                        m(
                            "Keine TSE Sicherungen in der SELLEZO Datenbank gefunden. TSE Protokolle werden ab dem Initialisierungsdatum abgerufen."));

                    var tseStartInformation = _queryProcessor
                        .Process(new GetTseStartInfosQuery())
                        .FirstOrDefault(x =>
                            x.CompanyId == tseConfigurationWithCashTerminalSerialNumber.CompanyId);

                    if (tseStartInformation == null)
                    {
                        // The exception leaves the whole run, so later terminals are skipped,
                        // while days already stored by AddTseDataCommand stay stored.
                        throw new Exception("Keine TSE Initialisierung gefunden.");
                    }

                    lastTseArchive = tseStartInformation.StartDate;
                }

                // The range includes the day of lastTseArchive itself: a last archive on day D,
                // run on day D+3, fetches D, D+1 and D+2. It yields nothing when lastTseArchive is
                // later than yesterday.
                foreach (var day in EachDay(lastTseArchive, DateTime.Today.AddDays(-1)))
                {
                    // Null covers both failed calls and days reported as empty; for empty days
                    // GetTseData has already added a protocol entry.
                    var data = GetTseData(tseConfigurationWithCashTerminalSerialNumber, day, tseArchiveProtocols);

                    if (data != null)
                    {
                        byte[] zipArchive;
                        using (var compressedFileStream = new MemoryStream())
                        {
                            //Create an archive and store the stream in memory.    
                            using (var zipArchive2 =
                                   new System.IO.Compression.ZipArchive(compressedFileStream,
                                       ZipArchiveMode.Create, true))
                            {
                                // ToShortDateString follows the current culture, so the entry name
                                // varies by machine; TseApi.Unzip reads the first entry whatever
                                // its name.
                                var zipEntry = zipArchive2.CreateEntry("archive" + day.ToShortDateString() + ".tar");
                                using (var originalFileStream = zipEntry.Open())
                                {
                                    originalFileStream.Write(data, 0, data.Length);
                                }
                            }

                            zipArchive = compressedFileStream.ToArray();
                        }

                        var archive = new TseArchiveDto
                        {
                            CompanyId = tseConfigurationWithCashTerminalSerialNumber.CompanyId,
                            CashTerminalSerialNumber = tseConfigurationWithCashTerminalSerialNumber.SerialNumber,
                            FromDate = day,
                            ToDate = day.AddDays(1),
                            TseData = zipArchive
                        };

                        // The archive is stored before the protocol entry is added, so if the
                        // command throws, that day gets no protocol entry.
                        _commandProcessor.Process(new AddTseDataCommand(archive));

                        var tseArchiveProtocolDto = new TseArchiveProtocolDto
                        {
                            ArchivedDate = DateTime.SpecifyKind(DateTime.Now, DateTimeKind.Utc),
                            CashTerminalSerialNumber = archive.CashTerminalSerialNumber,
                            CompanyId = archive.CompanyId,
                            OsaId = _evsaNex.OsaId,
                            SellezoId = _evsaNex.SellezoId,
                            HasData = true,
                            DataDate = archive.FromDate
                        };

                        tseArchiveProtocols.Add(tseArchiveProtocolDto);
                    }
                }
            }

            return tseArchiveProtocols;
        }

        /// <summary>
        /// Lazily yields midnight of each day from from.Date through thru.Date, both included, and
        /// yields nothing when from is later than thru.
        /// </summary>
        private IEnumerable<DateTime> EachDay(DateTime from, DateTime thru)
        {
            for (var day = from.Date; day.Date <= thru.Date; day = day.AddDays(1))
            {
                yield return day;
            }
        }

        private byte[] GetTseData(TseConfigurationWithCashTerminalSerialNumber tseConfigWithCashTerminalSerialNumber,
            DateTime date, List<TseArchiveProtocolDto> tseArchiveProtocols)
        {
            var jsonString = tseConfigWithCashTerminalSerialNumber.TseConfiguration;
            var clientId = tseConfigWithCashTerminalSerialNumber.SerialNumber;
            // The configuration JSON is deserialized and a new token is requested for every day,
            // so a range of N days makes N token calls.
            var tseConfiguration = JsonConvert.DeserializeObject<TseConfiguration>(jsonString);

            var configurationFccString = tseConfigWithCashTerminalSerialNumber.TseFccInformation;
            var configurationFcc = JsonConvert.DeserializeObject<ConfigurationFcc>(configurationFccString);
            var client = new RestClient(tseConfiguration.Url);

            var token = GetToken(tseConfiguration, tseConfigWithCashTerminalSerialNumber.SerialNumber,
                configurationFcc);

            // A date with Utc kind stays unchanged; any other kind is treated as local time. In
            // the custom format T and Z are literal characters, so local midnight at UTC+1 becomes
            // the previous day at 23:00:00Z.
            var startDate = date.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture);
            var endDate = date.AddDays(1).ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture);

            _log.Trace(m => m("Abruf der TSE Daten mit den Parametern: Start - {0}, Ende - {1}, clientId - {2}",
                startDate, endDate, clientId));

            var request =
                new RestRequest("/export/transactions/time?clientId=" + clientId + "&startDate=" +
                                startDate +
                                "&endDate=" + endDate,
                    Method.GET);
            request.AddHeader("Content-Type", "application/json");
            request.AddHeader("Authorization", "Bearer " + token);

            IRestResponse response = client.Execute(request);

            if (!response.IsSuccessful)
            {
                if (response.ErrorException != null)
                {
                    _log.Error(m => m("Fehler beim Aufruf der Deutschen Fiskal API."), response.ErrorException);
                }

                // A failed response whose body contains this marker counts as a day without data.
                // It adds a protocol entry with HasData false and no DataDate, then returns null
                // so nothing is stored.
                if (response.Content.Contains("NO_DATA_AVAILABLE"))
                {
                    var tseArchiveProtocolDto = new TseArchiveProtocolDto
                    {
                        ArchivedDate = DateTime.SpecifyKind(DateTime.Now, DateTimeKind.Utc),
                        CashTerminalSerialNumber = tseConfigWithCashTerminalSerialNumber.SerialNumber,
                        CompanyId = tseConfigWithCashTerminalSerialNumber.CompanyId,
                        OsaId = _evsaNex.OsaId,
                        SellezoId = _evsaNex.SellezoId,
                        HasData = false,
                        DataDate = null
                    };

                    tseArchiveProtocols.Add(tseArchiveProtocolDto);
                }
                else
                {
                    // Any other failure is only logged: no protocol entry is written and the day
                    // is skipped.
                    _log.Error(m => m("Unbekannter Fehler beim Aufruf der Deutschen Fiskal API. {0}", response.Content));
                }
            }
            else
            {
                _log.Trace(m => m("Abruf der TSE Daten aus der Deutschen Fiskal API erfolgreich."));

                // The body is Base64 text, and the decoded bytes become the content of the zip
                // entry built by ArchiveTseData.
                return Convert.FromBase64String(response.Content);
            }

            return null;
        }

        /// <summary>
        /// Requests a client_credentials token, using HTTP Basic auth with the terminal serial
        /// number as the user and the configured cash point password. Missing settings and failed
        /// responses throw, and the exception leaves ArchiveTseData.
        /// </summary>
        private string GetToken(TseConfiguration tseConfiguration, string clientId,
            ConfigurationFcc configurationFcc)
        {
            _log.Trace(m => m("Deutschen Fiskal API Token wird abgerufen."));

            if (string.IsNullOrWhiteSpace(tseConfiguration.Url))
            {
                throw new ArgumentNullException("Url");
            }

            if (string.IsNullOrWhiteSpace(configurationFcc.CashPointPasswort))
            {
                throw new ArgumentNullException("CashPointPasswort");
            }

            var client = new RestClient(tseConfiguration.Url);
            client.Authenticator = new HttpBasicAuthenticator(clientId, configurationFcc.CashPointPasswort);
            var request = new RestRequest("/oauth/token", Method.POST);
            request.AddParameter("Content-Type", "application/x-www-form-urlencoded");
            request.AddParameter("grant_type", "client_credentials");

            var response = client.Execute<Authentification>(request);
            if (!response.IsSuccessful)
            {
                if (response.ErrorException != null)
                {
                    // A transport-level exception is rethrown as is; otherwise the response body
                    // is added to a new exception's message.
                    throw response.ErrorException;
                }

                throw new Exception("Error getting the token from the FiskalCloudConnector" + Environment.NewLine +
                                    response.Content);
            }

            _log.Trace(m => m("Deutschen Fiskal API Token erfolgreich abgerufen."));

            // Only the access token is used; expiry and scope are not checked, because a new token
            // is fetched for each day anyway.
            return response.Data.Access_token;
        }
    }

    /// <summary>
    /// Receives the fields of the token response deserialized by RestSharp; only Access_token is
    /// read in this code.
    /// </summary>
    internal class Authentification
    {
        public string Access_token { get; set; }
        public string Token_type { get; set; }
        public string Expires_in { get; set; }
        public string Scope { get; set; }
        public string jti { get; set; }
    }
}
