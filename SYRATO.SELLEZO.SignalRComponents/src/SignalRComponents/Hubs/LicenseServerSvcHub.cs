/*
 * SignalR hub that lets remote clients request, check and count licenses. Each method logs its
 * arguments at trace level, forwards the call to the injected license service, logs the result and
 * returns it unchanged. The SignalR connection ID, parsed as a Guid, identifies the user both when
 * a license is requested and when the client disconnects.
 */
using System;
using Microsoft.AspNet.SignalR;
using Common.Logging;
using SYRATO.LicensingContracts_;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.SELLEZO.SignalRComponents_.Hubs
{
    public class LicenseServerSvcHub : Hub
    {
        private readonly ILicenseServiceSignalR _licenseService;
        /// <summary>
        /// Log calls pass lambdas, so their messages are only formatted when trace logging is
        /// enabled.
        /// </summary>
        private readonly ILog _log = LogManager.GetLogger<LicenseServerSvcHub>();

        /// <summary>
        /// The hub has no parameterless constructor, so SignalR's dependency resolver has to supply
        /// the license service.
        /// </summary>
        public LicenseServerSvcHub(ILicenseServiceSignalR licenseService)
        {
            _licenseService = licenseService;
        }

        public LicenseGetState GetLicense(int licenseId, string userName, string ipAddress, string application)
        {
            _log.Trace(m => m("Lizenz abrufen. Parameter: {0}, {1}, {2}, {3}, {4}", licenseId, userName, ipAddress, application, Context.ConnectionId));

            // Guid.Parse throws FormatException if the connection ID is not in GUID form. The same
            // parsed ID is later passed to LogOffUser.
            GetLicenseParams getLicenseParams = new GetLicenseParams
                                                    {
                                                        UserId = Guid.Parse(Context.ConnectionId),
                                                        LicenseId = licenseId,
                                                        Username = userName,
                                                        IpAddress = ipAddress,
                                                        Application = application
                                                    };

            LicenseGetState licenseGetState = _licenseService.GetLicense(getLicenseParams);

            // Enum.GetName yields the member name, or null if the service returns a value with no
            // named member.
            _log.Trace(m => m("Rückgabewert des Lizenzabrufs: {0}", Enum.GetName(typeof(LicenseGetState), licenseGetState)));

            return licenseGetState;
        }

        public bool LicenseAvailable(int licenseId)
        {
            _log.Trace(m => m("Lizenz verfügbar. Parameter: {0}, {1}", licenseId, Context.ConnectionId));

            bool available = _licenseService.LicenseAvailable(licenseId);

            _log.Trace(m => m("Rückgabewert des Lizenzverfügbarkeit: {0}", available));

            return available;
        }

        public bool UseOldLicenseMethod()
        {
            //von Client die alte oder die neue Lizenzabfrage benutzt wird
            var useOldLicenseMethod = _licenseService.UseOldLicenseMethod();
            _log.Trace(m => m("Rückgabewert UseOldLicenseMethod: {0}", useOldLicenseMethod));

            return useOldLicenseMethod;
        }

        public int LicenseCount(int licenseId)
        {
            _log.Trace(m => m("Anzal der Lizenz. Parameter: {0}, {1}", licenseId, Context.ConnectionId));

            int counter = _licenseService.LicenseCount(licenseId);

            _log.Trace(m => m("Rückgabewert der Anzahl der Lizenz: {0}", counter));

            return counter;
        }

        private bool CompareResultsDiffer(LicenseGetState licenseGetStateNew, int licenseGetOldMethod)
        {
            //igonriert, da der Aufruf nicht mehr verwendet wird!
            return false;
        }

        public override System.Threading.Tasks.Task OnDisconnected(bool stopCalled)
        {
            _log.Trace(m => m("Client abgemeldet. ClientId: {0}", Context.ConnectionId));
            // Logs off the same Guid that GetLicense sent as UserId, so the service can match it
            // to this connection. The base call then completes the disconnect.
            _licenseService.LogOffUser(Guid.Parse(Context.ConnectionId));
            return base.OnDisconnected(stopCalled);
        }
    }
}
