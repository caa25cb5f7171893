/*
 * Implements the client-control, registration, settings and language parts of ServerSvcCore.
 * Commands aimed at one machine (VNC start, service restart, task cancel, connection test) first
 * look up a SignalR connection id for the machine name. If one exists, the command goes through
 * _serverSvcSignalR; otherwise it falls back to the cached WCF ChannelFactory in
 * _clientChannelFactories. Broadcasts (server address change, messages) go to SignalR first and
 * then, over WCF, to the names FilterSignalRClients returns. Actions are recorded twice: added to
 * the in-memory _protocol list under _protocolLock and persisted through an
 * AddProtocolEntryCommand. Registration, e-mail, acceptance protocol and language methods hand
 * straight on to _commandProcessor, _queryProcessor, _languageManager or
 * _onlineLicenseServiceSellezo.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using SYRATO.LicensingContracts_;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands.VCS;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries.VCS;
using SYRATO.SELLEZO.Communication_;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.OperationContracts_.Server;
using SYRATO.SELLEZO.InformationTransmitter_;
using SYRATO.SELLEZO.ServerService_.SignalRHubs;
using SYRATO.SELLEZO.OperationContracts_.Client;
using System.Linq;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using SYRATO.SELLEZO.OperationContracts_.SignalR;
using MoreLinq;
using Common.Logging;

namespace SYRATO.SELLEZO.ServerService_
{
    public partial class ServerSvcCore : IServerSvc, IClientSvcToServerSvc, IServerAppToServerSvc, IUserAdministration, ISvcHostToSvc
    {
        /// <summary>
        /// Startet den VNC-Server auf dem Client. Der Client muss auf der IP-Adresse ansprechbar sein, die er an den Server übermittelt.
        /// </summary>
        /// <param name="machineName">Der Name der Maschine des Clients, der den VNC-Server starten soll.</param>
        public void StartVncServer(string machineName)
        {
            // Item1 of the lookup tuple is the found flag. A SignalR registration takes priority,
            // so a machine known to both transports is never contacted over WCF here.
            if (_connectionIdToClientStore.TryGetConnectionIdByName(machineName).Item1)
	        {
                // The SignalR path writes its protocol entry without any confirmation from the
                // client.
                _serverSvcSignalR.StartVncServer(machineName);

                //Protokollierung
                ProtocolDto protocol = new ProtocolDto {TimeStamp = DateTime.Now, Action = "StartVncServer", MachineName = machineName};
                // The in-memory list is shared with other threads, so every add happens under
                // _protocolLock; the persisted copy is written afterwards, outside the lock.
                lock (_protocolLock)
                {
                    _protocol.Add(protocol);
                }

                _commandProcessor.Process(new AddProtocolEntryCommand(protocol));
			    // Returning here keeps the WCF fallback from sending the command a second time.
			    return;
	        }

            // The whole WCF attempt runs inside _clientChannelFactoriesLock, so the remote call
            // blocks other users of the factory dictionary until it returns. _protocolLock is
            // taken nested inside this lock, never the other way round in this file.
            lock (_clientChannelFactoriesLock)
            {
                // A machine with neither a SignalR connection nor a factory is ignored silently;
                // the caller gets no signal that nothing happened.
                if (!_clientChannelFactories.TryGetValue(machineName, out ChannelFactory<IServerSvcToClientSvc> clientChannelFactory))
                {
                    return;
                }

                try
                {
                    _log.Trace(m => m("Vnc wird gestartet. Parameter: {0}", machineName));
                    // A new channel is created from the cached factory for each call. The protocol
                    // entry below is only written if this call returns without throwing.
                    ChannelHelper.Execute(clientChannelFactory.CreateChannel(), x => x.StartVncServer());

                    //Protokollierung
                    ProtocolDto protocol = new ProtocolDto { TimeStamp = DateTime.Now, Action = "StartVncServer", MachineName = machineName };
                    lock (_protocolLock)
                    {
                        _protocol.Add(protocol);
                    }

                    _commandProcessor.Process(new AddProtocolEntryCommand(protocol));
                }
                catch (EndpointNotFoundException)
                {
                    // Only EndpointNotFoundException is handled; it skips the protocol entry, and
                    // any other exception propagates to the caller.
                    OnEndpointNotFoundException(machineName);
                }
            }
        }

        /// <summary>
        /// Ändert für alle Clients die Serververbindung.
        /// </summary>
        /// <param name="address">Die neue Adresse des Servers.</param>
        public void ChangeAllServerAddresses(string address)
        {
            // The connected-client list is read before the broadcast, so the protocol entries name
            // the clients that were connected at that moment.
            IReadOnlyList<string> signalRClients = _connectionIdToClientStore.GetConnectedClients();
            _serverSvcSignalR.ChangeAllServerAddresses(address);

            // One entry is built per SignalR client, all with the same address as Arguments.
            // ToArray fixes the set, so the list add and the persisted commands cover identical
            // entries.
            var protocols = signalRClients.Select(x => new ProtocolDto { TimeStamp = DateTime.Now, Action = "ChangeAllServerAddresses", MachineName = x, Arguments = address}).ToArray();
            //Protokollierung
            lock (_protocolLock)
	        {
		        _protocol.AddRange(protocols);
	        }

            foreach (ProtocolDto protocol in protocols)
            {
                _commandProcessor.Process(new AddProtocolEntryCommand(protocol));
            }

            // Only clients whose ConfiguredServerAddress is not blank are candidates for the WCF
            // update. The broadcast message sent below does not apply this filter.
            var allClients = GetClients().Where(c => !string.IsNullOrWhiteSpace(c.ConfiguredServerAddress)).Select(c => c.MachineName).ToArray();
            IEnumerable<string> wcfClients = FilterSignalRClients(allClients);

            lock (_clientChannelFactoriesLock)
            {
                // Each targeted machine gets its own try block, so a failure at one client does
                // not stop the update for the rest.
                foreach (var pair in _clientChannelFactories.Where(x => wcfClients.Contains(x.Key)))
                {
                    try
                    {
                        _log.Trace(m => m("Serveradresse wird geändert. Parameter: {0}, {1}", pair.Key, address));
                        ChannelHelper.Execute(pair.Value.CreateChannel(), x => x.ChangeServerAddress(address));

                        //Protokollierung
                        ProtocolDto protocol = new ProtocolDto { TimeStamp = DateTime.Now, Action = "ChangeAllServerAddresses", MachineName = pair.Key, Arguments = address };
                        lock (_protocolLock)
                        {
                            _protocol.Add(protocol);
                        }
                        _commandProcessor.Process(new AddProtocolEntryCommand(protocol));
                    }
                    catch (EndpointNotFoundException)
                    {
                        OnEndpointNotFoundException(pair.Key);
                    }
                    catch (Exception ex)
                    {
                        // Any other failure is only logged as a warning with the exception
                        // attached. This differs from the single-machine methods, where such
                        // exceptions reach the caller.
                        _log.Warn(m => m("Beim Ändern der Serveradresse ist ein Fehler aufgetreten: {0}", ex.Message), ex);
                    }
                }
            }
        }

        /// <summary>
        /// Startet den Client-Dienst auf dem Client neu.
        /// </summary>
        /// <param name="machineName">Der Name der Maschine des Clients, bei dem der Dienst neu gestartet werden soll.</param>
        public bool RestartService(string machineName)
        {
            // This uses the same SignalR-first dispatch as StartVncServer. On this path the method
            // returns true as soon as the request is handed to SignalR.
            if (_connectionIdToClientStore.TryGetConnectionIdByName(machineName).Item1)
	        {
                _serverSvcSignalR.RestartService(machineName);

                //Protokollierung
                ProtocolDto protocol = new ProtocolDto { TimeStamp = DateTime.Now, Action = "RestartService", MachineName = machineName };
                lock (_protocolLock)
                {
                    _protocol.Add(protocol);
                }

                _commandProcessor.Process(new AddProtocolEntryCommand(protocol));
			    return true;
	        }

            lock (_clientChannelFactoriesLock)
            {
                if (!_clientChannelFactories.TryGetValue(machineName, out ChannelFactory<IServerSvcToClientSvc> clientChannelFactory))
                {
                    return false;
                }

                try
                {
                    _log.Trace(m => m("Client-Dienst wird neu gestartet. Parameter: {0}", machineName));

                    //Protokollierung
                    ProtocolDto protocol = new ProtocolDto { TimeStamp = DateTime.Now, Action = "RestartService", MachineName = machineName };
                    lock (_protocolLock)
                    {
                        _protocol.Add(protocol);
                    }

                    _commandProcessor.Process(new AddProtocolEntryCommand(protocol));

                    // The client's own return value becomes the result. A missing factory or an
                    // unreachable endpoint gives false, and other exceptions propagate.
                    return ChannelHelper.Execute(clientChannelFactory.CreateChannel(), x => x.RestartService());
                }
                catch (EndpointNotFoundException)
                {
                    OnEndpointNotFoundException(machineName);
                    return false;
                }
            }
        }

        /// <summary>
        /// Speichert die vom Benutzer eingegebenen OSA-Registrierungsinformationen ab.
        /// </summary>
        /// <param name="osaRegistration">Eine <see cref="OsaRegistration"/>-Instanz mit den vom Benutzer eingegebenen OSA-Registrierungsinformationen.</param>
        public void SaveOsaRegistration(OsaRegistration osaRegistration)
        {
            _commandProcessor.Process(new AddOsaRegistrationCommand(osaRegistration));
        } 
        
        /// <summary>
        /// Lädt die vom Benutzer eingegebenen OSA-Registrierungsinformationen.
        /// </summary>
        public OsaRegistration GetOsaRegistration()
        {
            return _queryProcessor.Process(new GetOsaRegistrationQuery());
        }                

        /// <summary>
        /// Aktualisiert die vom Benutzer eingegebenen OSA-Registrierungsinformationen.
        /// </summary>
        /// <param name="osaRegistration">Eine <see cref="OsaRegistration"/>-Instanz mit den vom Benutzer eingegebenen OSA-Registrierungsinformationen.</param>
        public void UpdateOsaRegistration(OsaRegistration osaRegistration)
        {
            _commandProcessor.Process(new UpdateOsaRegistrationCommand(osaRegistration));
        }

        /// <summary>
        /// Ermittelt alle PCs, die von der SYRATO-Software beeinflusst werden.
        /// </summary>
        public IEnumerable<PcInfo> GetPcsAffectedBySyrato()
        {
            return _queryProcessor.Process(new GetPcsAffectedBySyratoQuery());
        }

        /// <summary>
        /// Always returns true once the delete command has run; a failing command surfaces as an
        /// exception, not as false.
        /// </summary>
        public bool DeleteAppLogEntry(string machineName)
        {
            _commandProcessor.Process(new DeleteFromApplogByMachineNameCommand(machineName));
            return true;
        }

        /// <summary>
        /// Sends the current system info together with the OSA/SELLEZO ids to the online licence
        /// service, then stores the same string through AddSystemInfoCommand.
        /// </summary>
        public void SaveSystemInfoHistorical()
        {
            //Daten an OLS übertragen
            string systemInfo = GetSystemInfo();
            OsaSellezoDto osaSellezoIds = GetOsaSellezoIds();
            CustomerSystemConfigurationDto systemConfiguration = new CustomerSystemConfigurationDto{OsaSellezoId = osaSellezoIds, SystemInfo = systemInfo};
            // The transmission comes first; if it throws, the system info is not stored locally.
            _onlineLicenseServiceSellezo.TransmitCustomerSystemConfiguration(systemConfiguration);

            _commandProcessor.Process(new AddSystemInfoCommand(systemInfo));
        }

        /// <summary>
        /// Returns the PCs from GetPcsAffectedBySyrato that have no matching entry in GetClients.
        /// </summary>
        public IEnumerable<PcInfo> GetPcsWithoutSellezo()
        {
            IEnumerable<PcInfo> affectedPcs = GetPcsAffectedBySyrato();
            var clients = GetClients().ToArray();
            // MoreLinq's LeftJoin yields the left selector's result (the PC itself) for unmatched
            // PCs and the pair selector's null for matched ones; the Where then drops the nulls.
            // For example, PC "ws01" with a client named "WS01" yields null and is dropped, while
            // PC "ws02" with no such client is kept. A null Name or MachineName would throw in
            // ToUpperInvariant.
            return affectedPcs.LeftJoin(
                clients,
                x => x.Name.ToUpperInvariant(), //SQL-Server Groß-/Kleinschreibung egal im Vergleich
                y => y.MachineName.ToUpperInvariant(),
                x => x,
                (x, y) => null)
                .Where(x => x != null)
                .ToArray();
        }

        /// <summary>
        /// Bricht die Ausführung der aktuell gestarteten Tasks ab.
        /// </summary>
        /// <param name="machineName">Der Name der Maschine des Clients, bei dem die Task abgebrochen werden soll.</param>
        public void CancelTask(string machineName)
        {
            // This is the same SignalR-first, WCF-fallback pattern as StartVncServer, and the WCF
            // path again records the entry only after a successful call.
            if (_connectionIdToClientStore.TryGetConnectionIdByName(machineName).Item1)
            {
                _serverSvcSignalR.CancelTask(machineName);

                //Protokollierung
                ProtocolDto protocol = new ProtocolDto { TimeStamp = DateTime.Now, Action = "CancelTask", MachineName = machineName };
                lock (_protocolLock)
                {
                    _protocol.Add(protocol);
                }

                _commandProcessor.Process(new AddProtocolEntryCommand(protocol));
                return;
            }

            lock (_clientChannelFactoriesLock)
            {
                if (!_clientChannelFactories.TryGetValue(machineName, out ChannelFactory<IServerSvcToClientSvc> clientChannelFactory))
                {
                    return;
                }

                try
                {
                    _log.Trace(m => m("Task wird abgebrochen. Parameter: {0}", machineName));
                    ChannelHelper.Execute(clientChannelFactory.CreateChannel(), x => x.CancelTasks());

                    //Protokollierung
                    ProtocolDto protocol = new ProtocolDto { TimeStamp = DateTime.Now, Action = "CancelTask", MachineName = machineName };
                    lock (_protocolLock)
                    {
                        _protocol.Add(protocol);
                    }

                    _commandProcessor.Process(new AddProtocolEntryCommand(protocol));
                }
                catch (EndpointNotFoundException)
                {
                    OnEndpointNotFoundException(machineName);
                }
            }
        }

        /// <summary>
        /// Broadcastet eine Nachricht an alle angemeldeten Clients.
        /// </summary>
        /// <param name="user">Benutzername.</param>
        /// <param name="message">Nachricht.</param>
        public void BroadcastMessageToClient(string user, string message)
        {
            // The SignalR broadcast is sent unconditionally before the WCF pass, and neither path
            // writes a protocol entry.
            _serverSvcSignalR.BroadcastMessageToClient(user, message);

            var allClients = GetClients().Select(c => c.MachineName).ToArray();
            var wcfClients = FilterSignalRClients(allClients);
            lock (_clientChannelFactoriesLock)
            {
                // Only EndpointNotFoundException is caught per client. Any other exception aborts
                // the loop, so the remaining WCF clients do not receive the message.
                foreach (var pair in _clientChannelFactories.Where(x => wcfClients.Contains(x.Key)))
                {
                    try
                    {
                        ChannelHelper.Execute(pair.Value.CreateChannel(), x => x.BroadcastMessageToClient(user, message));
                    }
                    catch (EndpointNotFoundException)
                    {
                        OnEndpointNotFoundException(pair.Key);
                    }
                }
            }
        }            

        /// <summary>
        /// Ermittelt die angemeldeten Clients.
        /// </summary>
        public IEnumerable<ClientDto> GetClients()
        {
            //Aufrufe an die ServerSvc-Methode GetClients enden immer hier.
            //Die Clients, die am SignalR-Hub angemeldet sind, werden zurückgeliefert.

            return _serverSvcSignalR.GetClients();
        }

        /// <summary>
        /// Combines the client details from SignalR with the updates available for that client's
        /// software list. It relies on the details result and its Client being non-null.
        /// </summary>
        public ClientExtendedDto GetClientDetails(string machineName)
        {
            var result =_serverSvcSignalR.GetClientDetails(machineName);
            var updates = _serverSvcSignalR.GetAvailableUpdates(result.Client.Software);
            result.Updates = updates;
            return result;
        }

        /// <summary>
        /// Prüft, ob eine Verbindung zum angefragten Client besteht.
        /// </summary>
        /// <param name="machineName">Der Name der Maschine des Clients, bei dem die Verbindung geprüft werden soll.</param>
        /// <returns>True, falls die Verbindung zum Client erfolgreich hergestellt wird, ansonsten false.</returns>
        public bool TestConnectionToClient(string machineName)
        {
            // For a SignalR-registered machine, success is reported from the registration alone,
            // without a round trip to the client.
            if (_connectionIdToClientStore.TryGetConnectionIdByName(machineName).Item1)
            {
                return true;
            }

            lock (_clientChannelFactoriesLock)
            {
                // The message lambda is only evaluated when trace logging is enabled. Aggregate
                // joins the keys with a trailing comma, e.g. "PC1,PC2,".
                _log.Trace(m => m("Verbindung zu Client '" + machineName + "' wird aufgebaut. ClientChannelFactories enthält: " + _clientChannelFactories.Keys.Aggregate("", (current, key) => current + key + ",")));


                if (_clientChannelFactories.TryGetValue(machineName, out ChannelFactory<IServerSvcToClientSvc> clientChannelFactory))
                {
                    try
                    {
                        // The result is whatever the client answers. Only an unreachable endpoint
                        // is turned into false; other exceptions reach the caller.
                        return ChannelHelper.Execute(clientChannelFactory.CreateChannel(), x => x.TestConnectionToClient());
                    }
                    catch (EndpointNotFoundException)
                    {
                        OnEndpointNotFoundException(machineName);

                        _log.Trace(m => m("Verbindungstest zu '" + machineName + "' fehlgeschlagen."));
                        return false;
                    }
                }
                
                // This is reached only when there is no SignalR connection and no factory for the
                // name.
                _log.Trace(m => m("Verbindungstest. ClientChannelFactories enthält keinen Eintrag für " + machineName));
                return false;
            }
        }
     
        public void SaveAcceptanceProtocol(AcceptanceProtocol acceptanceProtocol)
        {
            _commandProcessor.Process(new AddAcceptanceProtocolCommand(acceptanceProtocol));
        }

        /// <summary>
        /// All three addresses are saved together in one command, while each is read back by its
        /// own query below.
        /// </summary>
        public void SaveEmailAddresses(string email, string techEmail, string updatesEmail)
        {
            _commandProcessor.Process(new SaveEmailCommand(email, techEmail, updatesEmail));
        }

        public string GetEmail()
        {
            return _queryProcessor.Process(new GetEmailQuery());
        }

        public string GetTechEmail()
        {
            return _queryProcessor.Process(new GetTechEmailQuery());
        }

        public string GetUpdatesEmail()
        {
            return _queryProcessor.Process(new GetUpdatesEmailQuery());
        }
                     
        /// <summary>
        /// Übermittelt das übergebene Abnahmeprotokoll an OLS.
        /// </summary>
        public void TransmitAcceptanceProtocol(AcceptanceProtocol acceptanceProtocol)
        {
            var osaSellezoIds = GetOsaSellezoIds();
            // Overwrites any osaSellezoIds already set on the passed instance before the protocol is
            // sent on.
            acceptanceProtocol.osaSellezoIds = osaSellezoIds;
            _onlineLicenseServiceSellezo.TransmitAcceptanceProtocol(acceptanceProtocol);
        }

        /// <summary>
        /// Passes the package on to the online licence service unchanged; unlike
        /// TransmitAcceptanceProtocol, no ids are attached.
        /// </summary>
        public void TransmitConvertedLicenses(LicensePackageDto licensePackage)
        {
            _onlineLicenseServiceSellezo.TransmitConvertedLicenses(licensePackage);
        }

        /// <summary>
        /// Ermittelt alle Abnahmeprotokolle.
        /// </summary>
        /// <returns>Liste aller Abnahmeprotokolle. (Leere Liste, wenn keine gefunden wurden)</returns>
        public IEnumerable<AcceptanceProtocol> GetAllAcceptanceProtocols()
        {
            return _queryProcessor.Process(new GetAllAcceptanceProtocolsQuery());
        }    

        /// <summary>
        /// ToArray copies the sequence once before the call; a null argument throws here.
        /// </summary>
        public void UpdateLanguagesForTranslation(IEnumerable<LanguageForTranslation> languages)
        {
            _languageManager.UpdateLanguagesForTranslation(languages.ToArray());
        }

        public IEnumerable<Language> GetActiveLanguages()
        {
            return _languageManager.GetActiveLanguages();
        }

        public IEnumerable<Language> GetDefaultLanguages()
        {
            return _languageManager.GetDefaultLanguages();
        }

        public IEnumerable<LanguageWithActiveFlag> GetLanguagesWithActiveFlag()
        {
            return _languageManager.GetLanguagesWithActiveFlag();
        }
        
        /// <summary>
        /// The transmission logic lives entirely in _systemInformationTransmitter; this method only
        /// triggers it.
        /// </summary>
        public void TransmitSystemInformations()
        {
            _systemInformationTransmitter.HandleTransmission();
        }   

        /// <summary>
        /// Only SignalR-connected clients are reached by this refresh; there is no WCF fallback.
        /// </summary>
        public void RefreshAllClientsInfo()
        {
            _serverSvcSignalR.RefreshAllClientsInfo();
        }      
    }
}
