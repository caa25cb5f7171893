/*
 * Exposes the server's service operations through five contracts and hands each one to a single
 * core object that implements IServerSvc, adding only logging and a failure policy. Most members
 * follow one pattern: an optional trace entry with the parameters, then the core call, then a
 * catch that logs the exception and either rethrows it or returns a fallback such as an empty
 * array, null, string.Empty, false or 0. Which of the two a member does decides whether a caller
 * sees a failure at all, and it varies even between closely related members. A few members call
 * the core with no try at all. The class holds no state beyond the logger and the core reference,
 * so it needs no particular order of calls.
 */
using System;
using System.Collections.Generic;
using Common.Logging;
using SYRATO.AuthenticationClientSharedContracts_;
using SYRATO.CommonExtensions;
using SYRATO.EmployeeManager.Contracts;
using SYRATO.LicensingContracts_;
using SYRATO.SELLEZO.OperationContracts_.Client;
using SYRATO.SELLEZO.OperationContracts_.Server;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using SYRATO.SELLEZO.SharedContracts_.Exceptions;
using SYRATO.TCS.StampService.SharedContracts.DataContracts.DataExport;

namespace SYRATO.SELLEZO.ServerService_
{
    /// <summary>
    /// One instance serves every call and calls run concurrently, so nothing here may hold per-call
    /// state. The two fields are set once in the constructor and only read afterwards; any shared
    /// state lives behind _serverSvcCore and must cope with parallel callers.
    /// </summary>
    [System.ServiceModel.ServiceBehavior(InstanceContextMode = System.ServiceModel.InstanceContextMode.Single,
                                         ConcurrencyMode = System.ServiceModel.ConcurrencyMode.Multiple)]
    public class ServerSvc : IServerSvc, IClientSvcToServerSvc, IServerAppToServerSvc, IUserAdministration, ISvcHostToSvc
    {
        #region Fields

        /// <summary>
        /// Written only in the constructor; with the single shared instance it is read from many
        /// threads at once.
        /// </summary>
        private readonly ILog      _log;
        /// <summary>
        /// All work is delegated to this object, which implements the same IServerSvc contract this
        /// class exposes.
        /// </summary>
        private readonly IServerSvc _serverSvcCore;

        #endregion

        #region Constructors

        /// <summary>
        /// The core is taken as given with no null check. A null core makes every forwarded call
        /// throw, and most wrappers then log it and hand back their default.
        /// </summary>
        public ServerSvc(IServerSvc serverSvcCore)
        {
            // The reference is stored exactly as passed in. Because the field is readonly, the
            // core cannot be swapped once the host has created the single instance.
            _serverSvcCore = serverSvcCore;
            // The logger is named after this type, so every entry written from any of the five
            // contracts appears under the same ServerSvc logger name.
            _log = LogManager.GetLogger<ServerSvc>();
        }

        #endregion
        #region Methods

        #region ServerSvcToServerApp

        /// <summary>
        /// Both arguments go to the core without any validation. If the core throws, the failure
        /// reaches the caller after it has been logged.
        /// </summary>
        public void Install(string machineName, Guid fileId)
        {
            try
            {
                // The lambda runs only when trace logging is enabled, so the message is built only
                // then. Any exception raised while building it is still inside the try and is
                // handled like a failure of the call.
                _log.Trace(m => m("Installation auf Client wird ausgeführt. Parameter: {0}, {1}", machineName, fileId));
                // Neither machineName nor fileId is checked here, so an empty name or an empty
                // Guid reaches the core just as a real value would.
                _serverSvcCore.Install(machineName, fileId);
            }
            catch (Exception exception)
            {
                // The exception object is passed along with its message, which lets the logger
                // record the type and the stack trace as well as the text.
                _log.Error(m => m(exception.Message), exception);
                // A bare throw keeps the original stack trace; the caller still sees the failure
                // after it has been logged.
                throw;
            }
        }

        /// <summary>
        /// Returns whatever sequence the core hands back. If that sequence is evaluated lazily,
        /// errors during enumeration happen after this method has returned, outside the try, and
        /// are not logged here.
        /// </summary>
        public IEnumerable<ClientExtendedDto> GetClientsWithDetails(IEnumerable<string> machineNames)
        {
            try
            {
                _log.Trace(m => m("Hole alle Clients mit Details ab."));
                // machineNames is neither traced nor replaced with an empty sequence when null,
                // whereas the product-list members below do guard their trace against a null list.
                return _serverSvcCore.GetClientsWithDetails(machineNames);
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
                throw;
            }
        }

        /// <summary>
        /// Unlike Install, only the machine name is traced; withLogOff is passed on but does not
        /// appear in the log.
        /// </summary>
        public void InstallMultiple(string machineName,bool withLogOff)
        {
            try
            {
                _log.Trace(m => m("Batch Installation auf Client wird ausgeführt. Parameter: {0}", machineName));
                // withLogOff reaches the core unchanged. A failure is logged and rethrown, so the
                // caller learns that the batch could not be started.
                _serverSvcCore.InstallMultiple(machineName,withLogOff);
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
                throw;
            }
        }

        /// <summary>
        /// Rethrows on failure. GetClientUpdatesInProgress further down forwards to the same core
        /// method but returns null instead, so the two entry points react differently to the same
        /// error.
        /// </summary>
        public string GetClientUpadtesInProgress(string[] machineNames)
        {
            try
            {
                _log.Trace(m => m("Rufe laufende Updates ab"));
                // This calls the core method spelled GetClientUpdatesInProgress and returns its
                // string unchanged, including a null the core may produce itself.
                return _serverSvcCore.GetClientUpdatesInProgress(machineNames);
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
                throw;
            }
        }

        /// <summary>
        /// Cancelling a batch rethrows on failure, so the caller can tell when the cancel request
        /// did not go through.
        /// </summary>
        public void CancelInstallMultiple(string machineName)
        {
            try
            {
                _log.Trace(m => m("Batch Installation auf Client wird abgebrochgen. Parameter: {0}", machineName));
                _serverSvcCore.CancelInstallMultiple(machineName);
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
                throw;
            }
        }

        /// <summary>
        /// Returns nothing, and a failure is rethrown. By contrast, InstallAllWithLogOff hides a
        /// failure behind an empty session list.
        /// </summary>
        public void InstallAll(Guid fileId)
        {
            try
            {
                _log.Trace(m => m("Installation auf allen Clients wird ausgeführt. Parameter: {0}", fileId));
                _serverSvcCore.InstallAll(fileId);
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
                throw;
            }
        }

        /// <summary>
        /// Failures are logged and swallowed, so the sender is never told that a chat message was
        /// not delivered.
        /// </summary>
        public void BroadcastMessageToClient(string user, string message)
        {
            try
            {
                // The user name and the full message text go into the trace log as they are, so
                // with tracing enabled the chat content is kept in the log output.
                _log.Trace(m => m("Chat {0}: {1}", user, message));
                _serverSvcCore.BroadcastMessageToClient(user, message);
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
            }
        }

        #endregion
        #region ClientSvcToServerSvc

        /// <summary>
        /// On failure an empty array is returned, which looks exactly like a network with no
        /// clients.
        /// </summary>
        public IEnumerable<ClientDto> GetClients()
        {
            try
            {
                _log.Trace(m => m("Clients werden abgerufen."));
                // The core's sequence is passed through without being materialised, so an error
                // raised while it is enumerated happens outside this catch.
                return _serverSvcCore.GetClients();
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
                // A new empty array is created for each failure, so callers can enumerate the
                // result without checking for null.
                return new ClientDto[] { };
            }
        }

        /// <summary>
        /// Returns null on failure; callers must null-check before using the details.
        /// </summary>
        public ClientExtendedDto GetClientDetails(string machineName)
        {
            try
            {
                _log.Trace(m => m("Client-Informationen (cached) und verfügbare Updates werden abgerufen. Parameter: {0}", machineName));
                // machineName is not checked. A null or unknown name is handled however the core
                // handles it, and any exception becomes a null result.
                return _serverSvcCore.GetClientDetails(machineName);
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
                return null;
            }
        }

        /// <summary>
        /// Swallows failures, so a refresh request that never reached the client looks successful
        /// to the caller.
        /// </summary>
        public void RefreshClientInfo(string machineName)
        {
            try
            {
                _log.Trace(m => m("Client wird angewiesen, die Daten erneut zu senden. Parameter: {0}", machineName));
                // Nothing comes back even on success, so this call cannot confirm that the client
                // received the refresh request.
                _serverSvcCore.RefreshClientInfo(machineName);
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
            }
        }

        public IEnumerable<UpdateableClientDto> GetUpdateableClients(IEnumerable<string> products)
        {
            try
            {
                // The ?? gives string.Join an empty array when products is null, so the trace logs
                // an empty parameter instead of throwing, while the core still receives the
                // original null. Example: products {"A","B"} is traced as A and B on separate
                // lines.
                _log.Trace(m => m("Zu aktualisierende Clients werden abgerufen. Parameter: {0}", string.Join("\n", products ?? new string[0])));
                return _serverSvcCore.GetUpdateableClients(products);
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
                // An empty array on failure is indistinguishable from "no client needs an update"
                // for these products.
                return new UpdateableClientDto[] { };
            }
        }

        /// <summary>
        /// A failure returns string.Empty, which callers can tell apart from a core result only if
        /// the core never returns an empty string itself.
        /// </summary>
        public string ServerMigrationFirewallRulesToggle()
        {
            try
            {
                _log.Trace(m => m("Firewallregeln für Serverumzug werden geändert"));
                // Because the call is a toggle, a caller that gets string.Empty back cannot tell
                // from this wrapper whether the core had already flipped the rules before it
                // failed.
                return _serverSvcCore.ServerMigrationFirewallRulesToggle();
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
                // string.Empty is the only failure marker, so the caller must compare against it
                // before using the result as a message or a value.
                return string.Empty;
            }
        }

        public string GetConfiguredActiveIp()
        {
            try
            {
                _log.Trace(m => m("ActiveIp Einstellung wird abgerufen."));
                // The configured value is returned unchanged. This wrapper neither parses nor
                // checks it as an address.
                return _serverSvcCore.GetConfiguredActiveIp();
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
                // A failed lookup returns string.Empty, which callers cannot tell apart from an
                // empty value the core might return.
                return string.Empty;
            }
        }

        /// <summary>
        /// This is a toggle, not a setter. If a call fails silently and is then repeated, the mode
        /// ends up in the opposite state.
        /// </summary>
        public void ToggleSingleWorkstationMode()
        {
            try
            {
                _log.Trace(m => m("Einzelplatz Modus wird umgestellt."));
                // No result reports the new mode, so a caller who needs the resulting state must
                // read it through another call.
                _serverSvcCore.ToggleSingleWorkstationMode();
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
            }
        }

        public IEnumerable<UpdateableClientDto> GetUpdateableClientsDetecting(IEnumerable<string> products)
        {
            try
            {
                // Uses the same null guard for the trace as GetUpdateableClients. Only the log
                // text and the core method differ.
                _log.Trace(m => m("Zu aktualisierende Clients werden abgerufen. (detection active) Parameter: {0}", string.Join("\n", products ?? new string[0])));

                return _serverSvcCore.GetUpdateableClientsDetecting(products);
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
                // A failure again looks like an empty result, so a detection run that fails is
                // indistinguishable from one that found nothing.
                return new UpdateableClientDto[] { };
            }
        }

        public IEnumerable<InstallableClientDto> GetInstallableClients(IEnumerable<string> products)
        {
            try
            {
                // The products list is joined with newlines for the trace, and a null list is
                // logged as empty, not rejected.
                _log.Trace(m => m("Zu installierende Clients werden abgerufen. Parameter: {0}", string.Join("\n", products ?? new string[0])));
                return _serverSvcCore.GetInstallableClients(products);
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
                // An empty array on failure is indistinguishable from "nothing to install".
                return new InstallableClientDto[] { };
            }
        }

        public IEnumerable<InstallableClientDto> GetInstallableClientsDetecting(IEnumerable<string> products)
        {
            try
            {
                // This is the detecting counterpart of GetInstallableClients, with the same trace
                // guard and the same empty fallback.
                _log.Trace(m => m("Zu installierende Clients werden abgerufen. (detection active) Parameter: {0}", string.Join("\n", products ?? new string[0])));
                return _serverSvcCore.GetInstallableClientsDetecting(products);
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
                return new InstallableClientDto[] { };
            }
        }

        public void RefreshUpdateableClientsStatus(IEnumerable<string> products)
        {
            try
            {
                _log.Trace(m => m("Aktualisierbare Clients -> Status aktualisieren. Parameter: {0}", string.Join("\n", products ?? new string[0])));
                // Failures are logged and swallowed, so the status may not have been refreshed
                // when the call returns normally.
                _serverSvcCore.RefreshUpdateableClientsStatus(products);
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
            }
        }

        public void RefreshInstallableClientsStatus(IEnumerable<string> products)
        {
            try
            {
                _log.Trace(m => m("Installierbare Clients -> Status aktualisieren. Parameter: {0}", string.Join("\n", products ?? new string[0])));
                // Same behaviour as RefreshUpdateableClientsStatus: the null-safe trace, then the
                // core call, then any failure swallowed.
                _serverSvcCore.RefreshInstallableClientsStatus(products);
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
            }
        }

        public IEnumerable<FileInformationDto> GetFiles()
        {
            try
            {
                _log.Trace(m => m("Verfügbare Dateien werden abgerufen."));
                // The sequence is returned unmaterialised, so any error raised during enumeration
                // escapes this catch.
                return _serverSvcCore.GetFiles();
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
                // Failure looks like an empty file list.
                return new FileInformationDto[] {};
            }
        }

        /// <summary>
        /// On failure the caller receives a null stream instead of an exception and must check for
        /// null before reading.
        /// </summary>
        public System.IO.Stream DownloadFile(Guid id)
        {
            try
            {
                _log.Trace(m => m("DownloadFile wird abgerufen."));
                // The stream is handed back as is. This wrapper neither reads nor disposes it.
                return _serverSvcCore.DownloadFile(id);
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
                return null;
            }
        }

        public void AddFile(FileInformationDto fileInformation)
        {
            try
            {
                // With tracing on, a null fileInformation throws inside the lambda. That exception
                // is caught below and the file is not added. With tracing off, the null goes on to
                // the core.
                _log.Trace(m => m("Neue Datei wird hinzugefügt. Parameter: {0}, {1}, {2}", fileInformation.FileName, fileInformation.Alias, fileInformation.Parameters));
                // Exceptions thrown by the core are swallowed too, so a caller cannot tell from
                // the call whether the file was stored.
                _serverSvcCore.AddFile(fileInformation);
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
            }
        }

        public IEnumerable<FileInformationDto> GetAvailableUpdates()
        {
            try
            {
                _log.Trace(m => m("Verfügbare Updates werden abgerufen."));
                // The core's sequence is returned as is. If the call fails, the caller sees no
                // available updates.
                return _serverSvcCore.GetAvailableUpdates();
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
                // A new empty array is created for each failure.
                return new FileInformationDto[] {};
            }
        }

        /// <summary>
        /// Deletion failures are swallowed, so the file may still exist after the call returns
        /// normally.
        /// </summary>
        public void RemoveFileInformation(Guid id)
        {
            try
            {
                _log.Trace(m => m("Datei wird gelöscht. ID: {0}", id));
                // The id is traced before the core call, so the log shows which file was targeted
                // even when the deletion then fails.
                _serverSvcCore.RemoveFileInformation(id);
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
            }
        }

        public IEnumerable<ProtocolDto> GetProtocolEntries()
        {
            try
            {
                _log.Trace(m => m("Protokoll wird abgerufen."));
                // Returns the core's entries unchanged. If it fails, an empty protocol comes back,
                // which looks the same as a cleared one.
                return _serverSvcCore.GetProtocolEntries();
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
                return new ProtocolDto[] {};
            }
        }

        public void UpdateFileInformation(FileInformationDto file)
        {
            try
            {
                // The same null behaviour as AddFile applies to file.
                _log.Trace(m => m("Datei wird aktualisiert. Parameter: {0}, {1}, {2}", file.FileName, file.Alias, file.Parameters));
                // Exceptions thrown by the core are swallowed, so the stored information may be
                // unchanged after a normal return.
                _serverSvcCore.UpdateFileInformation(file);
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
            }
        }

        public FileInformationDto GetFileInformation(Guid id)
        {
            try
            {
                // The id is not part of the trace text, so entries for different files look
                // identical in the trace log.
                _log.Trace(m => m("Datei wird abgerufen."));
                return _serverSvcCore.GetFileInformation(id);
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
                // null on failure, so callers must check before reading FileName or any other
                // property.
                return null;
            }
        }

        public void ClearProtocol()
        {
            try
            {
                _log.Trace(m => m("Protokoll wird geleert."));
                // Clearing swallows failures. Afterwards only GetProtocolEntries shows whether the
                // entries are really gone.
                _serverSvcCore.ClearProtocol();
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
            }
        }

        public IEnumerable<TaskEventRecordDto> GetLog(string machineName)
        {
            try
            {
                _log.Trace(m => m("ClientLog wird abgerufen. Parameter: {0}", machineName));
                // The machine name is traced. If the call fails, the caller receives an empty
                // record list for that machine.
                return _serverSvcCore.GetLog(machineName);
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
                return new TaskEventRecordDto[] { };
            }
        }

        public void ClearLog(string machineName)
        {
            try
            {
                _log.Trace(m => m("Protokoll für Client {0} wird geleert.", machineName));
                // A failed clear is swallowed, so the client's log may still hold its records
                // after a normal return.
                _serverSvcCore.ClearLog(machineName);
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
            }
        }

        /// <summary>
        /// Returns the sessions affected by the logoff. On failure it returns an empty set, which
        /// reads as "nobody was logged off" even though the state is unknown.
        /// </summary>
        public IEnumerable<UserAccountWithConnectionState> InstallAllWithLogOff(Guid fileId)
        {
            try
            {
                _log.Trace(m => m("Installation auf allen Clients inklusive Abmeldung wird ausgeführt. Parameter: {0}", fileId));
                // The file id is traced and forwarded. The result lists the user sessions the core
                // reports back from this install.
                return _serverSvcCore.InstallAllWithLogOff(fileId);
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
                return new UserAccountWithConnectionState[] {};
            }
        }

        public IEnumerable<UserAccountWithConnectionState> LogOffUsers(string machineName)
        {
            try
            {
                _log.Trace(m => m("Benutzer für Client {0} werden abgemeldet.", machineName));
                // Returns the sessions the core reports for this machine's logoff. On failure the
                // caller gets an empty list and cannot tell whether anyone was logged off.
                return _serverSvcCore.LogOffUsers(machineName);
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
                return new UserAccountWithConnectionState[] {};
            }
        }

        public IEnumerable<UserAccountWithConnectionState> GetUserSessionsOfMachine(string machineName)
        {
            try
            {
                _log.Trace(m => m("Benutzersitzungen für Client {0} werden abgerufen.", machineName));
                // The result comes straight from the core. If the call fails, the machine looks as
                // if it had no user sessions.
                return _serverSvcCore.GetUserSessionsOfMachine(machineName);
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
                return new UserAccountWithConnectionState[] {};
            }
        }

        /// <summary>
        /// The trace text matches GetAllUserSessions, so the two calls look the same in the log;
        /// fileId is not recorded.
        /// </summary>
        public IEnumerable<UserAccountWithConnectionState> GetUserSessionsOfFile(Guid fileId)
        {
            try
            {
                _log.Trace(m => m("Alle Benutzersitzungen werden abgerufen."));
                // Forwards fileId to the core's per-file session query, even though the trace line
                // does not say so.
                return _serverSvcCore.GetUserSessionsOfFile(fileId);
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
                return new UserAccountWithConnectionState[] {};
            }
        }

        public IEnumerable<UserAccountWithConnectionState> GetAllUserSessions()
        {
            try
            {
                // On failure an empty set is returned, which reads as no active sessions anywhere.
                _log.Trace(m => m("Alle Benutzersitzungen werden abgerufen."));
                return _serverSvcCore.GetAllUserSessions();
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
                return new UserAccountWithConnectionState[] {};
            }
        }

        /// <summary>
        /// Power operations rethrow so the caller learns whether the command failed instead of
        /// assuming the machines restarted.
        /// </summary>
        public void RestartAll()
        {
            try
            {
                _log.Trace(m => m("Alle Computer werden neugestartet."));
                // Forwarded without arguments. A failure is logged and rethrown.
                _serverSvcCore.RestartAll();
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
                throw;
            }
        }

        public void Restart(string machineName)
        {
            try
            {
                _log.Trace(m => m("{0} wird neugestartet.", machineName));
                // The machine name is traced before the core call, so the log shows which restart
                // was requested even when it fails.
                _serverSvcCore.Restart(machineName);
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
                throw;
            }
        }

        public void Shutdown(string machineName)
        {
            try
            {
                _log.Trace(m => m("{0} wird heruntergefahren.", machineName));
                // Handled the same way as Restart: trace, core call, then log and rethrow on
                // failure.
                _serverSvcCore.Shutdown(machineName);
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
                throw;
            }
        }

        public IEnumerable<FileInformationDto> GetAvailableSetups(string machineName)
        {
            try
            {
                _log.Trace(m => m("{0} verfügbare Setups werden abgerufen.", machineName));
                // On failure an empty list comes back, which looks like no setups being offered
                // for that machine.
                return _serverSvcCore.GetAvailableSetups(machineName);
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
                return new FileInformationDto[] { };
            }
        }

        /// <summary>
        /// From here on many members log nothing on entry; only failures reach the log.
        /// </summary>
        public OsaSellezoDto GetOsaSellezoIds()
        {
            try
            {
                // Calls the core with no trace. A failure is logged and turned into null.
                return _serverSvcCore.GetOsaSellezoIds();
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
                // Callers must check for null before reading the ids.
                return null;
            }
        }

        public string GetSystemInfo()
        {
            try
            {
                // The core's text is returned as is, and string.Empty is substituted on failure.
                return _serverSvcCore.GetSystemInfo();
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
                return string.Empty;
            }
        }

        public void CancelTask(string machineName)
        {
            try
            {
                _log.Trace(m => m("Aktueller Task auf {0} wird abgebrochen.", machineName));
                // Cancellation rethrows on failure, as CancelInstallMultiple does, so a task that
                // could not be stopped is reported.
                _serverSvcCore.CancelTask(machineName);
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
                throw;
            }
        }

        /// <summary>
        /// On failure an empty dictionary is returned, so lookups for any key miss rather than
        /// throw.
        /// </summary>
        public Dictionary<string, string> GetAppSettings()
        {
            try
            {
                // The core's dictionary is returned unchanged, without a trace entry.
                return _serverSvcCore.GetAppSettings();
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
                // A new dictionary is created for each failure, so no caller can alter a fallback
                // shared with others.
                return new Dictionary<string, string>();
            }
        }

        public OverviewDto GetOverview()
        {
            try
            {
                return _serverSvcCore.GetOverview();
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
                // null on failure; callers must check before using the overview.
                return null;
            }
        }

        public void DeleteClient(string machineName)
        {
            try
            {
                // Nothing is traced on entry. A deletion is logged here only when it fails, and is
                // then rethrown.
                _serverSvcCore.DeleteClient(machineName);
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
                throw;
            }
        }

        public void StartVncServer(string machineName)
        {
            try
            {
                // The request is forwarded with the machine name only. A failure is logged and
                // rethrown to the caller.
                _serverSvcCore.StartVncServer(machineName);
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
                throw;
            }
        }

        public void ChangeAllServerAddresses(string address)
        {
            try
            {
                // address is forwarded unchecked. Any format checks happen in the core, whose
                // exceptions are logged and rethrown.
                _serverSvcCore.ChangeAllServerAddresses(address);
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
                throw;
            }
        }

        /// <summary>
        /// The bool result is the core's answer; failures surface as exceptions, not as false.
        /// </summary>
        public bool RestartService(string machineName)
        {
            try
            {
                // Returns the core's answer, and a failure arrives at the caller as an exception.
                return _serverSvcCore.RestartService(machineName);
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
                throw;
            }
        }

        public void SaveOsaRegistration(OsaRegistration osaRegistration)
        {
            try
            {
                // The registration object goes to the core unchanged. A failure is logged and
                // rethrown.
                _serverSvcCore.SaveOsaRegistration(osaRegistration);
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
                throw;
            }
        }

        public OsaRegistration GetOsaRegistration()
        {
            try
            {
                // Unlike GetOsaSellezoIds, which returns null, this getter rethrows, so a caller
                // never receives a null that stands for a failure.
                return _serverSvcCore.GetOsaRegistration();
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
                throw;
            }
        }

        public void UpdateOsaRegistration(OsaRegistration osaRegistration)
        {
            try
            {
                // Same handling as SaveOsaRegistration: forward, then log and rethrow on failure.
                _serverSvcCore.UpdateOsaRegistration(osaRegistration);
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
                throw;
            }
        }

        public IEnumerable<PcInfo> GetPcsAffectedBySyrato()
        {
            try
            {
                // The core's sequence is returned as is. A failure is rethrown instead of
                // producing an empty list.
                return _serverSvcCore.GetPcsAffectedBySyrato();
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
                throw;
            }
        }

        public bool DeleteAppLogEntry(string machineName)
        {
            try
            {
                // The bool comes from the core, and failures arrive as exceptions rather than as
                // false.
                return _serverSvcCore.DeleteAppLogEntry(machineName);
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
                throw;
            }
        }

        public void SaveSystemInfoHistorical()
        {
            try
            {
                // Unlike the members around it, this one swallows failures, so a save that did not
                // happen shows up only in the log.
                _serverSvcCore.SaveSystemInfoHistorical();
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
            }
        }

        public IEnumerable<PcInfo> GetPcsWithoutSellezo()
        {
            try
            {
                // Rethrows on failure, so an empty result here always comes from the core and
                // never stands for a failure.
                return _serverSvcCore.GetPcsWithoutSellezo();
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
                throw;
            }
        }

        public bool TestConnectionToClient(string machineName)
        {
            try
            {
                // A failed test arrives as an exception. false is returned only when the core
                // itself answers false.
                return _serverSvcCore.TestConnectionToClient(machineName);
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
                throw;
            }
        }

        public void SaveAcceptanceProtocol(AcceptanceProtocol acceptanceProtocol)
        {
            try
            {
                // The protocol object is forwarded unchanged, and a failure is logged and
                // rethrown.
                _serverSvcCore.SaveAcceptanceProtocol(acceptanceProtocol);
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
                throw;
            }
        }

        public void SaveEmailAddresses(string email, string techEmail, string updatesEmail)
        {
            try
            {
                // All three addresses go to the core in one call. Nothing here checks them or
                // writes them to the log.
                _serverSvcCore.SaveEmailAddresses(email, techEmail, updatesEmail);
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
                throw;
            }
        }

        public string GetEmail()
        {
            try
            {
                // Rethrows on failure instead of returning string.Empty, unlike
                // GetConfiguredActiveIp.
                return _serverSvcCore.GetEmail();
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
                throw;
            }
        }

        public string GetTechEmail()
        {
            try
            {
                // Same pattern as GetEmail: forward, then log and rethrow on failure.
                return _serverSvcCore.GetTechEmail();
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
                throw;
            }
        }

        public string GetUpdatesEmail()
        {
            try
            {
                // Same pattern as GetEmail, for the updates address.
                return _serverSvcCore.GetUpdatesEmail();
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
                throw;
            }
        }

        /// <summary>
        /// OsaIdEmptyException is caught first only because a more specific catch must come before
        /// the general one. Both handlers log and rethrow the same way, so the exception type
        /// reaches the caller unchanged either way.
        /// </summary>
        public void TransmitAcceptanceProtocol(AcceptanceProtocol acceptanceProtocol)
        {
            try
            {
                // Any exception from the core is logged by one of the two handlers and then
                // rethrown.
                _serverSvcCore.TransmitAcceptanceProtocol(acceptanceProtocol);
            }
            catch (OsaIdEmptyException exception)
            {
                // A bare throw rethrows the same OsaIdEmptyException object, so callers can still
                // catch it by its type.
                _log.Error(m => m(exception.Message), exception);
                throw;
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
                throw;
            }
        }

        /// <summary>
        /// Same two-stage catch as TransmitAcceptanceProtocol, with identical handling in both
        /// branches.
        /// </summary>
        public void TransmitConvertedLicenses(LicensePackageDto licensePackage)
        {
            try
            {
                // The license package is forwarded unchanged. Either handler logs the failure and
                // rethrows it.
                _serverSvcCore.TransmitConvertedLicenses(licensePackage);
            }
            catch (OsaIdEmptyException exception)
            {
                _log.Error(m => m(exception.Message), exception);
                throw;
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
                throw;
            }
        }

        public IEnumerable<AcceptanceProtocol> GetAllAcceptanceProtocols()
        {
            try
            {
                // Rethrows on failure, so an empty list can only come from the core.
                return _serverSvcCore.GetAllAcceptanceProtocols();
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
                throw;
            }
        }

        public void TransmitSystemInformations()
        {
            try
            {
                // Takes no arguments and forwards directly. A failure is logged and rethrown.
                _serverSvcCore.TransmitSystemInformations();
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
                throw;
            }
        }

        #endregion

        #region IUserAdministration

        /// <summary>
        /// Returns the identifier the core assigns. Failures rethrow, so an empty Guid is never
        /// produced here as a failure marker.
        /// </summary>
        public Guid AddUser(UserDto user)
        {
            try
            {
                // The user object is forwarded unchanged, and the Guid returned is whatever the
                // core produces.
                return _serverSvcCore.AddUser(user);
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
                throw;
            }
        }

        /// <summary>
        /// customHash is forwarded as received; nothing here checks or transforms it.
        /// </summary>
        public void AddUserWithCustomHash(UserDto user, string customHash)
        {
            try
            {
                // Nothing here writes the hash to the log. On failure only the exception is
                // logged, and then it is rethrown.
                _serverSvcCore.AddUserWithCustomHash(user, customHash);
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
                throw;
            }

        }

        public void UpdateUser(UserDto user)
        {
            try
            {
                // A failed update rethrows, so the caller learns that the user was not changed.
                _serverSvcCore.UpdateUser(user);
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
                throw;
            }
        }

        public void UpdateUserPassword(Guid id, string password)
        {
            try
            {
                // The password goes to the core as given and is never part of a trace entry. On
                // failure only the exception is logged.
                _serverSvcCore.UpdateUserPassword(id, password);
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
                throw;
            }
        }

        public IEnumerable<RoleDto> GetRoles()
        {
            try
            {
                // On failure an empty role list is returned, which looks as if no roles exist.
                return _serverSvcCore.GetRoles();
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
                return new RoleDto[] {};
            }
        }

        public IEnumerable<RoleDto> GetUserRoles(Guid userId)
        {
            try
            {
                // A failed lookup looks like a user with no roles.
                return _serverSvcCore.GetUserRoles(userId);
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
                return new RoleDto[] {};
            }
        }

        public IEnumerable<UserDto> GetRoleUsers(Guid roleId)
        {
            try
            {
                // A failed lookup looks like a role with no users.
                return _serverSvcCore.GetRoleUsers(roleId);
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
                return new UserDto[] {};
            }
        }

        public IEnumerable<RoleDto> GetAddableRoles(Guid userId)
        {
            try
            {
                // An empty result may mean that nothing can be added or that the lookup failed;
                // only the log tells the two apart.
                return _serverSvcCore.GetAddableRoles(userId);
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
                return new RoleDto[] {};
            }
        }

        public IEnumerable<UserDto> GetAddableUsers(Guid roleId)
        {
            try
            {
                // Same fallback as GetAddableRoles: an empty list on failure.
                return _serverSvcCore.GetAddableUsers(roleId);
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
                return new UserDto[] {};
            }
        }

        /// <summary>
        /// Role changes (add, delete, assign, remove, permission updates) swallow failures. The
        /// caller cannot learn from the call itself whether the role data changed; it has to read
        /// the data back.
        /// </summary>
        public void AddRole(String name)
        {
            try
            {
                // The name is forwarded without any checks. Any exception from the core is logged
                // and swallowed.
                _serverSvcCore.AddRole(name);
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
                
            }
        }

        public void DeleteRole(Guid roleId)
        {
            try
            {
                // A failed delete is swallowed, so the role may still exist after a normal return.
                _serverSvcCore.DeleteRole(roleId);
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
            }
        }

        public void AddUserRoles(Guid userId, IEnumerable<RoleDto> roles)
        {
            try
            {
                // The roles sequence is forwarded as is. A failure leaves the assignment state
                // unknown to the caller.
                _serverSvcCore.AddUserRoles(userId, roles);
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
            }
        }

        public void AddRoleUsers(RoleDto role, IEnumerable<Guid> userIds)
        {
            try
            {
                // Same handling as AddUserRoles, from the role's side.
                _serverSvcCore.AddRoleUsers(role, userIds);
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
            }
        }

        public void RemoveUserRole(Guid userId, RoleDto role)
        {
            try
            {
                // Removal of a single role assignment swallows failures, whereas RemoveUser
                // rethrows.
                _serverSvcCore.RemoveUserRole(userId, role);
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
            }
        }
        
        public IEnumerable<ApplicationDto> GetApplications()
        {
            try
            {
                // On failure an empty list of applications is returned.
                return _serverSvcCore.GetApplications();
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
                return new ApplicationDto[] {};
            }
        }

        public IEnumerable<RolePermissionDto> GetRolePermissions(RoleDto role, ApplicationDto application)
        {
            try
            {
                // If the lookup fails, the role appears to have no permissions in that
                // application.
                return _serverSvcCore.GetRolePermissions(role, application);
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
                return new RolePermissionDto[] {};
            }
        }

        /// <summary>
        /// A failed permission update leaves the permissions as the core left them, with no error
        /// reported to the caller.
        /// </summary>
        public void UpdateRolePermissions(RoleDto role, ApplicationDto application, IEnumerable<RolePermissionDto> rolePermissions)
        {
            try
            {
                // role, application and the new permissions go to the core unchanged.
                _serverSvcCore.UpdateRolePermissions(role, application, rolePermissions);
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
                
            }
        }

        public IEnumerable<PermissionDto> GetEffectiveUserPermissions(Guid userId)
        {
            try
            {
                // The core computes the effective set. This wrapper only passes the user id
                // through.
                return _serverSvcCore.GetEffectiveUserPermissions(userId);
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
                // On failure an empty set is returned, so the user appears to have no permissions
                // at all.
                return new PermissionDto[] {};
            }
        }

        public UserDto GetUser(Guid userId)
        {
            try
            {
                return _serverSvcCore.GetUser(userId);
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
                // null on failure; callers must check before reading the user's fields.
                return null;
            }
        }

        /// <summary>
        /// Unlike most role operations, removing users rethrows, so the caller sees when removal
        /// failed.
        /// </summary>
        public void RemoveUser(Guid userId)
        {
            try
            {
                // The user id is forwarded unchecked, and any exception is logged and rethrown.
                _serverSvcCore.RemoveUser(userId);
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
                throw;
            }
        }

        public void RemoveAllUsers()
        {
            try
            {
                // Takes no arguments. A failure is rethrown just as in RemoveUser.
                _serverSvcCore.RemoveAllUsers();
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
                throw;
            }
        }

        public IEnumerable<UserDto> GetUsers()
        {
            try
            {
                // On failure an empty user list is returned, which looks like no users being
                // defined.
                return _serverSvcCore.GetUsers();
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
                return new UserDto[] {};
            }
        }

        #endregion

        #region LanguageAdministration

        public void UpdateLanguagesForTranslation(IEnumerable<LanguageForTranslation> languages)
        {
            try
            {
                // The language members call the caught exception e. The handling is the same as
                // elsewhere: log, then rethrow.
                _serverSvcCore.UpdateLanguagesForTranslation(languages);
            }
            catch (Exception e)
            {
                _log.Error(m => m(e.Message), e);
                throw;
            }
        }

        public IEnumerable<Language> GetActiveLanguages()
        {
            try
            {
                // Rethrows, so the caller never mistakes a failure for an empty list of active
                // languages.
                return _serverSvcCore.GetActiveLanguages();
            }
            catch (Exception e)
            {
                _log.Error(m => m(e.Message), e);
                throw;
            }
        }

        public IEnumerable<Language> GetDefaultLanguages()
        {
            try
            {
                // Same pattern: forward, then log and rethrow on failure.
                return _serverSvcCore.GetDefaultLanguages();
            }
            catch (Exception e)
            {
                _log.Error(m => m(e.Message), e);
                throw;
            }
        }

        public IEnumerable<LanguageWithActiveFlag> GetLanguagesWithActiveFlag()
        {
            try
            {
                // Same pattern: forward, then log and rethrow on failure.
                return _serverSvcCore.GetLanguagesWithActiveFlag();
            }
            catch (Exception e)
            {
                _log.Error(m => m(e.Message), e);
                throw;
            }
        }

        #endregion

        #region IClientSvcToServerSvc

        /// <summary>
        /// Returns false on failure, which a client sees exactly as if the core had refused the
        /// connection.
        /// </summary>
        public bool Connect(string machineName, ClientStatus status)
        {
            try
            {
                // Only the machine name is traced; status is passed to the core but not logged.
                _log.Trace(m => m("Client verbunden. Parameter: {0}", machineName));
                return _serverSvcCore.Connect(machineName, status);
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
                // false is the only failure signal the client receives here.
                return false;
            }
        }

        public void Disconnect(string machineName)
        {
            try
            {
                _log.Trace(m => m("Client getrennt. Parameter: {0}", machineName));
                // Failures are swallowed, so a client that disconnects never receives an error
                // from this call.
                _serverSvcCore.Disconnect(machineName);
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
            }
        }

        public void SendClient(ClientDto client)
        {
            try
            {
                // With tracing on, a null client throws here. That exception is caught and logged,
                // and the core never receives the call.
                _log.Trace(m => m("ClientInformation erhalten. Parameter: {0} uvm.", client.MachineName));
                // Exceptions thrown by the core are also swallowed, so the sending client gets no
                // feedback either way.
                _serverSvcCore.SendClient(client);
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
            }
        }

        public void TaskEventRecordWritten(TaskEventRecordDto taskEventRecord)
        {
            try
            {
                // The whole record, including its Xml, goes into the trace log, so trace output
                // grows with the record size.
                _log.Trace(m => m("TaskEventRecord empfangen. Parameter: {0}, {1}, {2},\n{3}", taskEventRecord.MachineName, taskEventRecord.TaskName, taskEventRecord.TimeStamp, taskEventRecord.Xml));
                // A null record also throws inside the trace lambda when tracing is on. The
                // swallowing catch below then means the core never receives it.
                _serverSvcCore.TaskEventRecordWritten(taskEventRecord);
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
            }
        }

        public void BroadcastMessageToServer(string user, string message)
        {
            try
            {
                // Like BroadcastMessageToClient, the chat text goes into the trace log and
                // failures are swallowed.
                _log.Trace(m => m("Chat {0}: {1}", user, message));
                _serverSvcCore.BroadcastMessageToServer(user, message);
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
            }
        }

        public void SendClientStatus(ClientWithStatus clientWithStatus)
        {
            try
            {
                // A null ClientStatus, or a value not recognised by GetEnumDescription, can only
                // fail here when tracing is on. Any such failure is caught below.
                _log.Trace(m => m("ClientStatus empfangen. Parameter: {0}, {1}", clientWithStatus.MachineName, clientWithStatus.ClientStatus.GetEnumDescription()));
                // Exceptions from the core are swallowed as well, so a status update that was lost
                // is visible only in the log.
                _serverSvcCore.SendClientStatus(clientWithStatus);
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
            }
        }

        /// <summary>
        /// Kept for contract compatibility and marked obsolete. Failures are only logged.
        /// </summary>
        [Obsolete]
        public void SendInstalledSyratoSoftwares(IEnumerable<SoftwareDto> softwareDtos, string machineName)
        {
            try
            {
                // Both arguments are forwarded unchanged and nothing is traced.
                _serverSvcCore.SendInstalledSyratoSoftwares(softwareDtos, machineName);
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
            }
        }

        public void SendAdminUserUsageInfo(AdminUserUsageInfo adminUserUsageInfo)
        {
            try
            {
                // The usage info is forwarded without a trace, and failures are swallowed.
                _serverSvcCore.SendAdminUserUsageInfo(adminUserUsageInfo);
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
            }
        }

        public void BroadcastServerShutdown()
        {
            try
            {
                _log.Trace(m => m("Broadcast Server Shutdown."));
                // A failed shutdown broadcast is logged and swallowed, so the caller goes on as if
                // it had been sent.
                _serverSvcCore.BroadcastServerShutdown();
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
            }
        }

        #endregion

        #region SqlMaintenance



        /// <summary>
        /// The SQL maintenance members receive raw connection strings and pass them through
        /// unchanged; they are not logged here.
        /// </summary>
        public bool IsVcsDatabase(string connectionString)
        {
            try
            {
                // The bool comes from the core. A failure arrives as an exception, not as false.
                return _serverSvcCore.IsVcsDatabase(connectionString);
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
                throw;
            }
        }

        public string CheckDatabase(string connectionString)
        {
            try
            {
                // The core's result text is returned as is, and a failure is rethrown.
                return _serverSvcCore.CheckDatabase(connectionString);
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
                throw;
            }
        }

        public string BackupDatabase(string connectionString)
        {
            try
            {
                // Rethrows on failure, so a caller cannot mistake a failed backup for a result
                // string.
                return _serverSvcCore.BackupDatabase(connectionString);
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
                throw;
            }
        }

        public DateTime? GetLastBackupDate(string connectionString)
        {
            try
            {
                // null here can only come from the core, because failures are rethrown rather than
                // turned into null.
                return _serverSvcCore.GetLastBackupDate(connectionString);
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
                throw;
            }
        }

        /// <summary>
        /// Unlike the other database queries, which rethrow, this one returns string.Empty on
        /// failure.
        /// </summary>
        public string GetDatabaseSize(string connectionString)
        {
            try
            {
                return _serverSvcCore.GetDatabaseSize(connectionString);
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
                // string.Empty marks the failure; callers must check for it before displaying the
                // size.
                return string.Empty;
            }
        }

        public IEnumerable<UserAccountWithConnectionState> InstallClientsWithLogOff(IEnumerable<string> clients, Guid fileId)
        {
            try
            {
                // Unlike InstallAllWithLogOff, this variant rethrows, so a failure never comes
                // back as an empty session list.
                return _serverSvcCore.InstallClientsWithLogOff(clients, fileId);
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
                throw;
            }
        }

        public void SendClientDetails(string machineName)
        {
            try
            {
                // The machine name is forwarded, and a failure is logged and rethrown.
                _serverSvcCore.SendClientDetails(machineName);
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
                throw;
            }
        }

        public void RefreshAllClientsInfo()
        {
            try
            {
                // Rethrows, whereas the single-machine RefreshClientInfo swallows failures.
                _serverSvcCore.RefreshAllClientsInfo();
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
                throw;
            }
        }

        public List<UserRestrictionForConfiguration> GetConcurrentUsersVcs(int licenseId)
        {
            try
            {
                // licenseId is forwarded unchecked, and a failure is rethrown.
                return _serverSvcCore.GetConcurrentUsersVcs(licenseId);
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
                throw;
            }
        }

        public SqlMaintenanceSettingsDto GetSqlMaintenanceSettings()
        {
            try
            {
                // Rethrows, so a null result can only come from the core.
                return _serverSvcCore.GetSqlMaintenanceSettings();
            }
            catch (Exception e)
            {
                _log.Error(m => m(e.Message), e);
                throw;
            }
        }

        public List<UserRestrictionForConfiguration> GetConcurrentUsersTcs(int licenseId, List<TcsUserDto> tcsUsers)
        {
            try
            {
                // The TCS user list is passed to the core as is, together with the license id.
                return _serverSvcCore.GetConcurrentUsersTcs(licenseId, tcsUsers);
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
                throw;
            }
        }

        public void SaveSqlMaintenanceSettings(SqlMaintenanceSettingsDto settings)
        {
            try
            {
                // The settings object is saved as given. Failures are logged and rethrown.
                _serverSvcCore.SaveSqlMaintenanceSettings(settings);
            }
            catch (Exception e)
            {
                _log.Error(m => m(e.Message), e);
                throw;
            }
        }

        public void SwitchRecoveryModelToSimple(SqlDatabaseInformationDto sqlDatabaseInformation)
        {
            try
            {
                // The database information is forwarded unchanged. A failure is logged and
                // rethrown to the caller.
                _serverSvcCore.SwitchRecoveryModelToSimple(sqlDatabaseInformation);
            }
            catch (Exception e)
            {
                _log.Error(m => m(e.Message), e);
                throw;
            }
        }

        public List<UserRestrictionForConfiguration> GetConcurrentUsersFreeEntry(int licenseId)
        {
            try
            {
                // Same pattern as GetConcurrentUsersVcs, for the free-entry variant.
                return _serverSvcCore.GetConcurrentUsersFreeEntry(licenseId);
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
                throw;
            }
        }

        public SqlMaintenanceSettingsDto GetDefaultSqlMaintenanceSettings()
        {
            try
            {
                // Same pattern as GetSqlMaintenanceSettings.
                return _serverSvcCore.GetDefaultSqlMaintenanceSettings();
            }
            catch (Exception e)
            {
                _log.Error(m => m(e.Message), e);
                throw;
            }
        }

        public bool GetConcurrentRestrictionOption(int licenseId)
        {
            try
            {
                // The bool is the core's answer, and failures arrive as exceptions.
                return _serverSvcCore.GetConcurrentRestrictionOption(licenseId);
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
                throw;
            }
        }

        public void RestartSqlMaintenanceWorker()
        {
            try
            {
                // Restarts the worker through the core, and rethrows on failure.
                _serverSvcCore.RestartSqlMaintenanceWorker();
            }
            catch (Exception e)
            {
                _log.Error(m => m(e.Message), e);
                throw;
            }
        }

        public void SaveConcurrentRestrictionOption(int licenseId, bool restricted)
        {
            try
            {
                // Both values go to the core unchanged. A failure is logged and rethrown.
                _serverSvcCore.SaveConcurrentRestrictionOption(licenseId, restricted);
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
                throw;
            }
        }

        public IEnumerable<LogEntrySqlMaintenance> GetSqlMaintenanceLogEntries()
        {
            try
            {
                // Rethrows, so an empty list of log entries comes only from the core.
                return _serverSvcCore.GetSqlMaintenanceLogEntries();
            }
            catch (Exception e)
            {
                _log.Error(m => m(e.Message), e);
                throw;
            }
        }

        public void SaveConcurrentUserRestriction(int licenseId, string condition, bool userActive, bool restricted)
        {
            try
            {
                // All four arguments reach the core as given. A failure is logged and rethrown.
                _serverSvcCore.SaveConcurrentUserRestriction(licenseId, condition, userActive, restricted);
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
                throw;
            }
        }

        public IEnumerable<SqlMaintenanceInformation> GetSqlMaintenanceInformations()
        {
            try
            {
                // Same rethrowing pattern as the other maintenance getters.
                return _serverSvcCore.GetSqlMaintenanceInformations();
            }
            catch (Exception e)
            {
                _log.Error(m => m(e.Message), e);
                throw;
            }
        }

        public IEnumerable<LicenseCache> GetLicensesUsed()
        {
            try
            {
                // Rethrows on failure, so an empty list of used licenses comes only from the core.
                return _serverSvcCore.GetLicensesUsed();
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
                throw;
            }
        }

        public IEnumerable<SqlDatabaseInformationDto> GetAllConfiguredDatabases()
        {
            try
            {
                // Same handling: log the exception, then rethrow it.
                return _serverSvcCore.GetAllConfiguredDatabases();
            }
            catch (Exception e)
            {
                _log.Error(m=>m(e.Message),e);
                throw;
            }
        }

        public void AddDatabaseToSqlMaintenanceExceptions(string connectionString)
        {
            try
            {
                // The raw connection string is forwarded and never logged here. A failure is
                // rethrown.
                _serverSvcCore.AddDatabaseToSqlMaintenanceExceptions(connectionString);
            }
            catch (Exception e)
            {
                _log.Error(m=>m(e.Message),e);
                throw;
            }
        }

        /// <summary>
        /// Unlike RestartSqlMaintenanceWorker, which rethrows, this variant swallows failures.
        /// </summary>
        public void RestartSqlMaintenanceWorkerWithoutPrepare()
        {
            try
            {
                // Only this member's exception handling differs from RestartSqlMaintenanceWorker;
                // both forward straight to the core.
                _serverSvcCore.RestartSqlMaintenanceWorkerWithoutPrepare();
            }
            catch (Exception e)
            {
                _log.Error(m => m(e.Message), e);
            }
        }

        public void RefreshUseOldLicenseMethodBool()
        {
            try
            {
                // Failures are swallowed, so the refresh may not have taken effect when the call
                // returns.
                _serverSvcCore.RefreshUseOldLicenseMethodBool();
            }
            catch (Exception e)
            {
                _log.Error(m => m(e.Message), e);
            }
        }

        /// <summary>
        /// Returns null, not an empty sequence, on failure; callers enumerating the result must
        /// null-check.
        /// </summary>
        public IEnumerable<LicenseProductGroup> GetLicenseProductGroups()
        {
            try
            {
                // The core's sequence is returned as is.
                return _serverSvcCore.GetLicenseProductGroups();
            }
            catch (Exception e)
            {
                _log.Error(m => m(e.Message), e);
                // Unlike the other list getters, this returns null rather than an empty array.
                return null;
            }
        }

        public void ApplyLicenseRestrictionsForProductGroup(int productId)
        {
            try
            {
                // productId is forwarded unchecked. A failure is only logged, not reported to the
                // caller.
                _serverSvcCore.ApplyLicenseRestrictionsForProductGroup(productId);
            }
            catch (Exception e)
            {
                _log.Error(m => m(e.Message), e);
            }
        }

        /// <summary>
        /// No try/catch: exceptions from the core reach the caller directly and are not logged by
        /// this class. The same holds for the heartbeat, server ready status, DownloadSetup and
        /// Ping members.
        /// </summary>
        public void CheckClientUpdateReadyStatus(string machineName)
        {
            // Any exception from the core goes straight to the caller without a log entry from
            // this class.
            _serverSvcCore.CheckClientUpdateReadyStatus(machineName);
        }

        public void SendClientHeartbeat(string machineName)
        {
            // The heartbeat is forwarded with no logging, so a failing heartbeat leaves no trace
            // in this class's log.
            _serverSvcCore.SendClientHeartbeat(machineName);
        }

        public IEnumerable<DatabaseBackupCheckTextModel> CheckServerUpdateReadyStatus()
        {
            // The core's sequence is returned directly. Nothing here catches or logs an error from
            // it.
            return _serverSvcCore.CheckServerUpdateReadyStatus();
        }

        public IEnumerable<ProductSetupInformation> GetSetupOffers(bool allSetups)
        {
            try
            {
                // allSetups is forwarded, and an empty offer list stands in for a failure.
                return _serverSvcCore.GetSetupOffers(allSetups);
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
                return new ProductSetupInformation[] { };
            }
        }

        public void DownloadSetup(Guid setupId)
        {
            // Forwarded without a try, so a failed download request reaches the caller unlogged.
            _serverSvcCore.DownloadSetup(setupId);
        }

        public IEnumerable<VcsUserDto> GetVcsUsers()
        {
            try
            {
                // On failure an empty user list is returned.
                return _serverSvcCore.GetVcsUsers();
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
                return new VcsUserDto[] { };
            }
        }

        public IEnumerable<JpsUserDto> GetJpsUsers()
        {
            try
            {
                // On failure an empty user list is returned.
                return _serverSvcCore.GetJpsUsers();
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
                return new JpsUserDto[] { };
            }
        }

        public void UpdateVcsCompanyDescription(string connectionstring, VcsCompanyDescription vcsCompanyDescription)
        {
            try
            {
                // Both arguments reach the core unchanged. A failed update is only logged.
                _serverSvcCore.UpdateVcsCompanyDescription(connectionstring, vcsCompanyDescription);
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
            }
        }

        public VcsCompanyDescription GetVcsCompanyDescription(string connectionstring)
        {
            try
            {
                // null on failure; callers must check before reading the description.
                return _serverSvcCore.GetVcsCompanyDescription(connectionstring);
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
                return null;
            }
        }

        /// <summary>
        /// Same core call as GetClientUpadtesInProgress, but this one returns null on failure
        /// instead of rethrowing.
        /// </summary>
        public string GetClientUpdatesInProgress(string[] machineNames)
        {
            try
            {
                // No trace on entry, unlike GetClientUpadtesInProgress. The result string is
                // passed through unchanged.
                return _serverSvcCore.GetClientUpdatesInProgress(machineNames);
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
                return null;
            }
        }

        public bool IsCashTerminalResetNeeded(string connectionString)
        {
            try
            {
                // The bool comes from the core, and failures are rethrown, so a failure is never
                // read as false.
                return _serverSvcCore.IsCashTerminalResetNeeded(connectionString);
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
                throw;
            }
        }

        public void TransmitEmailAddresses(string email, string techEmail, string updatesEmail)
        {
            try
            {
                // Unlike SaveEmailAddresses, which rethrows, this call swallows failures.
                _serverSvcCore.TransmitEmailAddresses(email, techEmail, updatesEmail);
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
            }
        }

        public void ShowLogOffWarningToClient(string machineName)
        {
            try
            {
                // A warning that was not shown is logged and swallowed, so the caller may go on to
                // log users off without it.
                _serverSvcCore.ShowLogOffWarningToClient(machineName);
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
            }
        }

        public void ChangeRoleName(string newName, Guid roleId)
        {
            try
            {
                // The new name is forwarded unchecked, and a failed rename is only logged.
                _serverSvcCore.ChangeRoleName(newName, roleId);
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
            }
        }

        public void AddClientUpdatesToDatabase(string machineName, DateTime? scheduledUpDateTime, IEnumerable<Guid> updateFileIds)
        {
            try
            {
                // scheduledUpDateTime may be null. All three arguments go to the core unchanged,
                // and failures are swallowed.
                _serverSvcCore.AddClientUpdatesToDatabase(machineName, scheduledUpDateTime, updateFileIds);
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
            }
        }

        public void SendMailForOfflineClients(IEnumerable<string> clientNames)
        {
            try
            {
                // Failures are swallowed, so no mail may have been sent even though the call
                // returns normally.
                _serverSvcCore.SendMailForOfflineClients(clientNames);
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
            }
        }

        /// <summary>
        /// false is returned on failure, so "check failed" is indistinguishable from "not enough
        /// free space".
        /// </summary>
        public bool GetDriveHasEnoughFreeSpace(string machineName)
        {
            try
            {
                // The bool comes from the core when it succeeds.
                return _serverSvcCore.GetDriveHasEnoughFreeSpace(machineName);
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
                return false;
            }
        }

        /// <summary>
        /// As above, a failed check reads as "not rebooted recently".
        /// </summary>
        public bool GetMachineWasRebootedRecently(string machineName)
        {
            try
            {
                // The core decides what counts as recently; this wrapper only passes the answer
                // through.
                return _serverSvcCore.GetMachineWasRebootedRecently(machineName);
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
                return false;
            }
        }

        #endregion

        #region EmployeeManager

        /// <summary>
        /// 0 is returned on failure, so callers must treat 0 as "not saved" rather than as an
        /// employee id.
        /// </summary>
        public int SaveEmployee(UserWizardParams userWizardParams)
        {
            try
            {
                // The core's id is returned unchanged when the save succeeds.
                return _serverSvcCore.SaveEmployee(userWizardParams);
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
                return 0;
            }
        }

        public void DeactivateEmployee(int employeeId)
        {
            try
            {
                // A failed deactivation is logged and swallowed, so the employee may still be
                // active.
                _serverSvcCore.DeactivateEmployee(employeeId);
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
            }
        }

        #endregion

        #region TCS

        /// <summary>
        /// Returns null on failure, meaning the version could not be determined.
        /// </summary>
        public Version GetTcsVersion()
        {
            try
            {
                // The core's Version object is returned unchanged.
                return _serverSvcCore.GetTcsVersion();
            }
            catch (Exception exception)
            {
                _log.Error(m => m(exception.Message), exception);
                return null;
            }
        }

        /// <summary>
        /// Not wrapped, so a failing core makes the ping itself fail at the caller, with nothing
        /// logged here.
        /// </summary>
        public PingResponse Ping()
        {
            // The core's response object is returned as is, with no logging.
            return _serverSvcCore.Ping();
        }

        #endregion
        #endregion
    }
}
