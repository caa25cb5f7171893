#pragma warning disable 1591

namespace ASP
{
    using System;
    using System.Web;
    using System.Web.Helpers;
    using System.Web.Mvc;
    using System.Web.Mvc.Ajax;
    using System.Web.Mvc.Html;
    using System.Web.Optimization;
    using System.Web.Routing;
    using Microsoft.AspNet.Identity;
    
    #line 1 "..\..\Views\UpdateAssistent\Index.cshtml"
    using System.Net;
    
    #line default
    #line hidden
    
    #line 2 "..\..\Views\UpdateAssistent\Index.cshtml"
    
    #line default
    #line hidden
    
    #line 3 "..\..\Views\UpdateAssistent\Index.cshtml"
    
    #line default
    #line hidden
    using System.Web.UI;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("ASP.NETWebPages.Razor.PreCompiler", "2.0.0.0")]
    #line hidden
    public class _Page_Views_UpdateAssistent_Index_cshtml : System.Web.Mvc.WebViewPage<dynamic>
    {
        public _Page_Views_UpdateAssistent_Index_cshtml()
        {
        }
        protected global_asax ApplicationInstance
        {
            get
            {
                return ((global_asax)(Context.ApplicationInstance));
            }
        }
        public override void Execute()
        {
            
            #line 5 "..\..\Views\UpdateAssistent\Index.cshtml"
  
    ViewBag.Title = "Update-Assistent";

    
            #line default
            #line hidden
WriteLiteral("\r\n\r\n    <div");

WriteLiteral(" class=\"row\"");

WriteLiteral(">\r\n        <div");

WriteLiteral(" class=\"col-xs-12\"");

WriteLiteral(">\r\n            <h2");

WriteLiteral(" class=\"site-title\"");

WriteLiteral(">\r\n                <span");

WriteLiteral(" class=\"mdi mdi-update marginRight5\"");

WriteLiteral(" aria-hidden=\"true\"");

WriteLiteral("></span>\r\n                Updates\r\n                <a");

WriteLiteral(" id=\"emailLink\"");

WriteLiteral(" class=\"btn btn-default pull-right marginRight5\"");

WriteAttribute("href", Tuple.Create(" href=\"", 335), Tuple.Create("\"", 373)
            
            #line 21 "..\..\Views\UpdateAssistent\Index.cshtml"
, Tuple.Create(Tuple.Create("", 342), Tuple.Create<System.Object, System.Int32>(Url.Action("Index", "Contact")
            
            #line default
            #line hidden
, 342), false)
);

WriteLiteral(" target=\"_self\"");

WriteLiteral("><span");

WriteLiteral(" class=\"mdi mdi-email marginRight5\"");

WriteLiteral("></span>E-Mail Verwaltung</a>\r\n            </h2>\r\n        </div>\r\n    </div>\r\n<div");

WriteLiteral(" id=\"updateAssistentWaitIndicator\"");

WriteLiteral(" class=\"waitIndicator panel panel-default\"");

WriteLiteral(" style=\"display: block;border: none;\"");

WriteLiteral(">\r\n    <span></span>\r\n    <div");

WriteLiteral(" style=\"overflow-x: hidden\"");

WriteLiteral(">\r\n        <div");

WriteLiteral(" class=\"loading5dots loading5dots-container\"");

WriteLiteral(" style=\"width: 50%; margin: 0 auto;\"");

WriteLiteral(">\r\n            <div></div>\r\n            <div></div>\r\n            <div></div>\r\n            <div></div>\r\n            <div></div>\r\n            <span");

WriteLiteral(" class=\"sr-only\"");

WriteLiteral(">Lädt...</span>\r\n        </div>\r\n    </div>\r\n</div>\r\n<div");

WriteLiteral(" class=\"col-xs-12 col-md-12 col-lg-12 marginTop20\"");

WriteLiteral(" id=\"outOfService\"");

WriteLiteral(" style=\"display: none\"");

WriteLiteral(">\r\n    <div");

WriteLiteral(" class=\"panel panel-default panel-homeview\"");

WriteLiteral(">\r\n        <div");

WriteLiteral(" class=\"panel-heading\"");

WriteLiteral(">\r\n            <a");

WriteAttribute("href", Tuple.Create(" href=\"", 1193), Tuple.Create("\"", 1228)
            
            #line 37 "..\..\Views\UpdateAssistent\Index.cshtml"
, Tuple.Create(Tuple.Create("", 1200), Tuple.Create<System.Object, System.Int32>(Url.Action("Index", "Home")
            
            #line default
            #line hidden
, 1200), false)
);

WriteLiteral(" class=\"no-textdecoration\"");

WriteLiteral(">\r\n                <h1");

WriteLiteral(" class=\"text-center white-shadow\"");

WriteLiteral("><span");

WriteLiteral(" class=\"fa fa-exclamation-triangle\"");

WriteLiteral("></span> <span>SELLEZO Dienst nicht erreichbar</span></h1>\r\n            </a>\r\n        </div>\r\n        <div");

WriteLiteral(" class=\"panel-body \"");

WriteLiteral(">\r\n            <p");

WriteLiteral(" style=\"text-align: center; color: red\"");

WriteLiteral(">\r\n                Der SELLEZO Dienst konnte nicht erreicht werden.\r\n            </p>\r\n        </div>\r\n    </div>\r\n</div>\r\n<div");

WriteLiteral(" id=\"updateAssistentContainer\"");

WriteLiteral(">\r\n    <div");

WriteLiteral(" id=\"onlineAvailableUpdatesContainer\"");

WriteLiteral(">\r\n        <span>Online verfügbare Updates: </span>\r\n        <span");

WriteLiteral(" id=\"onlineAvailableUpdatesCount\"");

WriteLiteral(">0</span>\r\n    </div>\r\n    <div>\r\n        <button");

WriteLiteral(" id=\"downloadAllOnlineAvailableUpdatesButton\"");

WriteLiteral(" type=\"button\"");

WriteLiteral(" class=\"btn btn-default\"");

WriteLiteral(">\r\n            <div >\r\n                <div");

WriteLiteral(" class=\"tooltip\"");

WriteLiteral(" style=\"z-index: unset; font-size: 1.0em; \"");

WriteLiteral(">\r\n                    <span");

WriteLiteral(" class=\"mdi mdi-download\"");

WriteLiteral("></span> Updates herunterladen\r\n                    <span");

WriteLiteral(" class=\"tooltiptext\"");

WriteLiteral(" data-bind=\"foreach: onlineAvailableUpdatesText\"");

WriteLiteral(" style=\"display: block; width: max-content; margin-top: 1em; margin-left: 8em\"");

WriteLiteral(">\r\n                        <span");

WriteLiteral(" data-bind=\"text: $data\"");

WriteLiteral("></span><br />\r\n                    </span>\r\n                </div>\r\n            </div>\r\n        </button>\r\n        <div");

WriteLiteral(" id=\"progressBarParent\"");

WriteLiteral(" style=\"display: none\"");

WriteLiteral(">\r\n            <span");

WriteLiteral(" class=\"marginRight5\"");

WriteLiteral(" style=\"float: left\"");

WriteLiteral("> Setups werden geladen:</span>\r\n            <div");

WriteLiteral(" class=\"progress marginTop10\"");

WriteLiteral(">\r\n                <div");

WriteLiteral(" class=\"progress-bar progress-bar-striped\"");

WriteLiteral(" id=\"progressBar\"");

WriteLiteral(" style=\"width: 0%\"");

WriteLiteral(">\r\n                    <span");

WriteLiteral(" class=\"margin-left-10\"");

WriteLiteral(" id=\"progressBarText\"");

WriteLiteral(" style=\"float: left;\"");

WriteLiteral("></span>\r\n                </div>\r\n            </div>\r\n        </div>\r\n        <hr/>\r\n    </div>\r\n    <div");

WriteLiteral(" id=\"clientServerContainer\"");

WriteLiteral(">\r\n        <div");

WriteLiteral(" class=\"row\"");

WriteLiteral(" data-bind=\"with: serverViewModel\"");

WriteLiteral(">\r\n            <div");

WriteLiteral(" class=\"col-xs-12\"");

WriteLiteral(">\r\n                <div");

WriteLiteral(" style=\"display: flex; align-items: center;\"");

WriteLiteral(">\r\n                    <h2");

WriteLiteral(" class=\"updateAssistentHeader\"");

WriteLiteral(" style=\"width: 192px\"");

WriteLiteral(">Server</h2>\r\n                    <button");

WriteLiteral(" type=\'button\'");

WriteLiteral(" id=\"updateSellezoServer\"");

WriteLiteral(" class=\'btn btn-sm btn-success\'");

WriteLiteral(" disabled=\"disabled\"");

WriteLiteral(" style=\"margin-left: 2em; margin-top: 10px; width: 10em\"");

WriteLiteral(">Aktualisieren</button>\r\n                </div>\r\n                <div");

WriteLiteral(" style=\"margin-left: 40px\"");

WriteLiteral(" class=\"row\"");

WriteLiteral(" id=\"serverClient\"");

WriteLiteral(">\r\n                    <div");

WriteLiteral(" data-bind=\"html: statusImage\"");

WriteLiteral(" style=\"display: inline-flex\"");

WriteLiteral("></div>\r\n                    <span");

WriteLiteral(" class=\"machineNameLabel\"");

WriteLiteral(" data-bind=\"text:machineName\"");

WriteLiteral(" style=\"display: inline-block; width: 10em\"");

WriteLiteral("></span>\r\n                    <div");

WriteLiteral(" style=\"position: absolute; display: inline-flex\"");

WriteLiteral(">\r\n                        <div");

WriteLiteral(" class=\"tooltip\"");

WriteLiteral(" style=\"z-index: unset\"");

WriteLiteral(">\r\n                            <div");

WriteLiteral(" class=\"ampelDiv\"");

WriteLiteral(">\r\n                                <span");

WriteLiteral(" class=\"css-ampel-quer\"");

WriteLiteral(" data-bind=\"css: ampelColor\"");

WriteLiteral(" style=\"zoom: 80%; margin-left: 1em\"");

WriteLiteral(">\r\n                                    <span></span>\r\n                                </span>\r\n                                <div");

WriteLiteral(" class=\"tooltiptext\"");

WriteLiteral(" style=\"display: block; width: max-content; margin-left: 4em;\"");

WriteLiteral(">\r\n                                    <span");

WriteLiteral(" style=\"display: block;\"");

WriteLiteral(" data-bind=\"text: DriveHasEnoughFreeSpaceText\"");

WriteLiteral("></span>\r\n                                    <span");

WriteLiteral(" style=\"display: block;\"");

WriteLiteral(" data-bind=\"text: MachineWasRebootedRecentlyText\"");

WriteLiteral("></span>\r\n                                    <span");

WriteLiteral(" data-bind=\"text: clientStatusText\"");

WriteLiteral("></span>\r\n                                </div>\r\n                            </div>\r\n                        </div>\r\n                        <div");

WriteLiteral(" data-bind=\"visible: hasNoUpdates\"");

WriteLiteral(" class=\"tooltip\"");

WriteLiteral(" style=\"color: green; margin-left: 15px\"");

WriteLiteral(">\r\n                            <span");

WriteLiteral(" class=\"mdi mdi-check-circle-outline\"");

WriteLiteral("></span>\r\n                            <span");

WriteLiteral(" class=\"tooltiptext\"");

WriteLiteral(" style=\"display: block; width: max-content; margin-left: unset;\"");

WriteLiteral(">Maschine ist auf dem neuesten Stand</span>\r\n                        </div>\r\n                        <div");

WriteLiteral(" class=\"tooltip\"");

WriteLiteral(" style=\"margin-left: 15px; font-size: 1.0em\"");

WriteLiteral(">\r\n                            <span");

WriteLiteral(" data-bind=\"text: updatesCountCurrent\"");

WriteLiteral(" style=\"margin-left: 15px;\"");

WriteLiteral("></span>\r\n                            <span");

WriteLiteral(" class=\"tooltiptext\"");

WriteLiteral(" data-bind=\"visible: Status() === ClientStatus.Ready && hasNoUpdates() === false,text: updatesTooltipText\"");

WriteLiteral(" style=\"white-space: pre-wrap; display: block; width: max-content; margin-top: 2em; margin-left: -12em\"");

WriteLiteral("></span>\r\n                        </div>\r\n                        <span");

WriteLiteral(" data-bind=\"visible: hasFailedUpdate\"");

WriteLiteral(" class=\"mdi mdi-alert-circle-outline \"");

WriteLiteral(" style=\"color: #d9534f; margin-left: 15px; margin-top: -2px; margin-right: 3px; font-size: 1em;\"");

WriteLiteral(" >\r\n                            Letzter Updatevorgang fehlerhaft. Details in den Benachrichtigungen (Glocke)\r\n                        </span>\r\n                    </div>\r\n                </div>\r\n                <div");

WriteLiteral(" style=\"margin-left: 40px\"");

WriteLiteral(" class=\"row\"");

WriteLiteral(" id=\"serverBackups\"");

WriteLiteral(">\r\n                    <div");

WriteLiteral(" style=\"display: inline-flex\"");

WriteLiteral(">\r\n                        <span");

WriteLiteral(" class=\"mdi mdi-database fa-15x\"");

WriteLiteral(" data-toggle=\"tooltip\"");

WriteLiteral(" data-placement=\"top\"");

WriteLiteral(" title=\"Datenbank\"");

WriteLiteral("></span>\r\n                    </div>\r\n                    <span");

WriteLiteral(" style=\"display: inline-block; width: 10em\"");

WriteLiteral(">Datenbanken</span>\r\n                    <div");

WriteLiteral(" style=\"position: absolute; display: inline-flex\"");

WriteLiteral(">\r\n                        <div");

WriteLiteral(" class=\"tooltip\"");

WriteLiteral(" style=\"z-index: unset\"");

WriteLiteral(">\r\n                            <div");

WriteLiteral(" class=\"ampelDiv\"");

WriteLiteral(">\r\n                                <span");

WriteLiteral(" class=\"css-ampel-quer\"");

WriteLiteral(" data-bind=\"css: $parent.backupAmpelColor\"");

WriteLiteral(" style=\"zoom: 80%; margin-left: 1em\"");

WriteLiteral(">\r\n                                    <span></span>\r\n                                </span>\r\n                                <div");

WriteLiteral(" class=\"tooltiptext\"");

WriteLiteral(" style=\"display: block; position: fixed; margin-left: 4em;\"");

WriteLiteral(" >\r\n                                    <div");

WriteLiteral(" data-bind=\"foreach: $parent.serverDatabasesBackupStatus\"");

WriteLiteral(">\r\n                                        <span");

WriteLiteral(" data-bind=\"text: DatabaseName\"");

WriteLiteral("></span>\r\n                                        <ul>\r\n                                            <li");

WriteLiteral(" data-bind=\"text: DbccText\"");

WriteLiteral("></li>\r\n                                            <li");

WriteLiteral(" data-bind=\"text: BackupStatusText\"");

WriteLiteral("></li>\r\n                                        </ul>\r\n                                    </div>\r\n                                    \r\n                                    <span");

WriteLiteral(" data-bind=\"text:$parent.CashTerminalResetNeededText\"");

WriteLiteral("></span>\r\n                                </div>\r\n                            </div>\r\n                        </div>\r\n                    </div>\r\n                </div>\r\n            </div>\r\n        </div>\r\n        <div");

WriteLiteral(" class=\"row\"");

WriteLiteral(">\r\n            <div");

WriteLiteral(" id=\"clientList\"");

WriteLiteral(" data-bind=\"visible: clientsList().length > 0\"");

WriteLiteral(" class=\"col-xs-12\"");

WriteLiteral(">\r\n                <div");

WriteLiteral(" style=\"display: flex; align-items: center;\"");

WriteLiteral(">\r\n                    <h2");

WriteLiteral(" style=\"width: 192px\"");

WriteLiteral(">Clients</h2>\r\n                    <button");

WriteLiteral(" type=\'button\'");

WriteLiteral(" id=\"updateClients\"");

WriteLiteral(" class=\'btn btn-sm btn-success\'");

WriteLiteral(" disabled=\"disabled\"");

WriteLiteral(" style=\"margin-left: 2em; margin-top: 10px; width: 10em\"");

WriteLiteral(">Alle aktualisieren</button>\r\n                </div>\r\n                <ul");

WriteLiteral(" data-bind=\"foreach:clientsList\"");

WriteLiteral(">\r\n                    <li");

WriteLiteral(" style=\"list-style: none; padding-bottom: 5px\"");

WriteLiteral(">\r\n                        <div>\r\n                            <div");

WriteLiteral(" data-bind=\"html: statusImage\"");

WriteLiteral(" style=\"display: inline-flex\"");

WriteLiteral("></div>\r\n                            <span");

WriteLiteral(" class=\"machineNameLabel\"");

WriteLiteral(" data-bind=\"text:machineName\"");

WriteLiteral(" style=\"display: inline-block; width: 10em\"");

WriteLiteral("></span>\r\n                            <div");

WriteLiteral(" style=\"position: absolute; display: inline-flex\"");

WriteLiteral(">\r\n                                <div");

WriteLiteral(" class=\"tooltip\"");

WriteLiteral(" style=\"z-index: unset\"");

WriteLiteral(">\r\n                                    <div");

WriteLiteral(" class=\"ampelDiv\"");

WriteLiteral(">\r\n                                        <span");

WriteLiteral(" class=\"css-ampel-quer\"");

WriteLiteral(" data-bind=\"css: ampelColor\"");

WriteLiteral(" style=\"zoom: 80%; margin-left: 1em\"");

WriteLiteral(">\r\n                                            <span></span>\r\n                                        </span>\r\n                                    </div>\r\n                                    <div");

WriteLiteral(" class=\"tooltiptext\"");

WriteLiteral(" style=\"display: block; width: max-content; margin-left: 4em;\"");

WriteLiteral(">\r\n                                        <span");

WriteLiteral(" style=\"display: block;\"");

WriteLiteral(" data-bind=\"text: DriveHasEnoughFreeSpaceText\"");

WriteLiteral("></span>\r\n                                        <span");

WriteLiteral(" style=\"display: block;\"");

WriteLiteral(" data-bind=\"text: MachineWasRebootedRecentlyText\"");

WriteLiteral("></span>\r\n                                        <span");

WriteLiteral(" data-bind=\"text: clientStatusText\"");

WriteLiteral("></span>\r\n                                    </div>\r\n                                </div>\r\n                                <div");

WriteLiteral(" data-bind=\"visible: hasNoUpdates\"");

WriteLiteral(" class=\"tooltip\"");

WriteLiteral(" style=\"color: green; margin-left: 15px\"");

WriteLiteral(">\r\n                                    <span");

WriteLiteral(" class=\"mdi mdi-check-circle-outline\"");

WriteLiteral("></span>\r\n                                    <span");

WriteLiteral(" class=\"tooltiptext\"");

WriteLiteral(" style=\"display: block; width: max-content; margin-left: unset;\"");

WriteLiteral(">Maschine ist auf dem neuesten Stand.</span>\r\n                                </div>\r\n                                <div");

WriteLiteral(" class=\"tooltip\"");

WriteLiteral(" style=\"margin-left: 15px; z-index: unset; font-size: 1.0em\"");

WriteLiteral(">\r\n                                    <span");

WriteLiteral(" data-bind=\"text: updatesCountCurrent\"");

WriteLiteral(" style=\"margin-left: 15px;\"");

WriteLiteral("></span>\r\n                                    <span");

WriteLiteral(" class=\"tooltiptext\"");

WriteLiteral(" data-bind=\"visible: Status() === ClientStatus.Ready && hasNoUpdates() === false,text: updatesTooltipText\"");

WriteLiteral(" style=\"white-space: pre-wrap;display: block; width: max-content; margin-top: 2em; margin-left: -12em\"");

WriteLiteral("></span>\r\n                                </div>\r\n                                <span");

WriteLiteral(" data-bind=\"visible: hasFailedUpdate\"");

WriteLiteral("class=\"mdi mdi-alert-circle-outline \"");

WriteLiteral(" style=\"color: #d9534f; margin-left: 15px; margin-top: -2px; margin-right: 3px; font-size: 1em;\"");

WriteLiteral(" >\r\n                                     Letzter Updatevorgang fehlerhaft. Details in den Benachrichtigungen (Glocke)\r\n                                </span>\r\n\r\n                            </div>\r\n                        </div>\r\n                    </li>\r\n                </ul>\r\n            </div>\r\n        </div></div>\r\n</div>\r\n\r\n\r\n");

DefineSection("scripts", () => {

WriteLiteral("\r\n    <script");

WriteLiteral(" type=\"text/javascript\"");

WriteLiteral(">\r\n        $(document).ready(function() {\r\n");


            
            #line 194 "..\..\Views\UpdateAssistent\Index.cshtml"
               var hostname = Dns.GetHostName();

            
            #line default
            #line hidden
WriteLiteral(@"
            window.clientRegAsmPossible = [];
            var serverUpdateReadyStatus = ko.observable();

            var ClientListViewModel = function() {
                const self = this;
                self.serverDatabasesBackupStatus = ko.observableArray();
                self.DriveHasEnoughFreeSpace = ko.observable(true);
                self.DriveHasEnoughFreeSpaceText = ko.computed(function () {
                    if (self.DriveHasEnoughFreeSpace() === false)
                        return ""Weniger als 1GB Speicherplatz verfügbar."";
                    else
                        return """";
                });
                self.MachineWasRebootedRecently = ko.observable(true);
                self.MachineWasRebootedRecentlyText = ko.computed(function () {
                    if (self.MachineWasRebootedRecently() === false)
                        return ""Neustart empfohlen."";
                    else
                        return """";
                });
                self.CashTerminalResetNeeded = ko.observable();
                self.CashTerminalResetNeededText = ko.computed(function() {
                    if (self.CashTerminalResetNeeded())
                        return ""Kassenabschluss muss durchgeführt werden"";
                    else
                        return """";
                });
                self.backupAmpelColor = ko.computed(function() {
                    if (self.CashTerminalResetNeeded()) return 'ampelrot';
                    if (serverUpdateReadyStatus()) return 'ampelgruen';
                    else return 'ampelgelb';

                });
                self.serverViewModel = ko.observable();
                self.clientsList = ko.observableArray();
                self.clientsUpdatesAvailable = ko.computed(function() {
                    self.clientsList().every(function(client) {
                        return client.updatesCountTotal() === 0;
                    });
                });

            }

            var AvailableUpdatesViewModel = function () {
                const self = this;
                self.onlineAvailableUpdates = ko.observable();
                self.onlineAvailableUpdatesText = ko.observable();
            }

           var ClientViewModel = function() {
                const self = this;
                self.machineName = ko.observable();
                self.Status = ko.observable();
               self.regAsmPossible = ko.observable();
               self.DriveHasEnoughFreeSpace = ko.observable(true);
               self.DriveHasEnoughFreeSpaceText = ko.computed(function () {
                   if (self.DriveHasEnoughFreeSpace() === false)
                       return ""Weniger als 1GB Speicherplatz verfügbar."";
                   else
                       return """";
               });
               self.MachineWasRebootedRecently = ko.observable(true);
               self.MachineWasRebootedRecentlyText = ko.computed(function () {
                   if (self.MachineWasRebootedRecently() === false)
                       return ""Neustart empfohlen."";
                   else
                       return """";
               });
                self.softwareDtos = ko.observable();
                self.updates = ko.observable();
                self.updatesCountTotal = ko.observable();
                self.updatesCountInstallCompleted = ko.observable();
                self.hasNoUpdates = ko.observable();
                self.hasFailedUpdate = ko.observable();
                self.failedUpdateCount = ko.observable();
                self.updateInProgess = ko.observable();
                self.updatesTooltipText = ko.observable();
                self.detailsUrl = ko.computed(function() {
                    return """);

            
            #line 283 "..\..\Views\UpdateAssistent\Index.cshtml"
                             Write(Url.Action("Details", "Clients"));

            
            #line default
            #line hidden
WriteLiteral("/\" + self.machineName();\r\n                });\r\n                self.updatesCountCurrent = ko.computed(function () {\r\n                    let exitConditions = [];\r\n                    exitConditions.push(self.updatesCountTotal() === 0);\r\n                    exitConditions.push(self.updatesCountTotal() === void (0));\r\n                    exitConditions.push(self.hasNoUpdates() === true);\r\n                    if (exitConditions.some(x => x)) return \"\";\r\n                    let updateOrUpdates = self.updatesCountTotal() > 1 ? \"Updates\" : \"Update\";\r\n                   if (self.updateInProgess() === true && (self.Status() !== ClientStatus.Offline || self.Status() !== ClientStatus.Unknown) ) {\r\n                        return \"installation läuft: \" + self.updatesCountInstallCompleted() + \"  von \" + self.updatesCountTotal() + \" \" + updateOrUpdates +\" installiert\";\r\n                    }\r\n                    return self.updatesCountTotal() + \" \" + updateOrUpdates + \" installierbar\";\r\n                });\r\n                self.statusImage = ko.computed(function() {\r\n                    return window.getClientStatusImage(self.Status());\r\n                });\r\n                self.ampelColor = ko.computed(function() {\r\n                    if (self.regAsmPossible() === false || self.Status() === 1 || self.Status() === 0) {\r\n                        return \'ampelrot\';\r\n                    }\r\n                    if (self.DriveHasEnoughFreeSpace() === false || self.MachineWasRebootedRecently() === false) {\r\n                        return \'ampelgelb\';\r\n                    }\r\n                    else {\r\n                        return \'ampelgruen\';\r\n                    }\r\n                });\r\n                self.clientStatusText = ko.computed(function(parameters) {\r\n                    if (self.Status() === 1 || self.Status() === 0) {\r\n                        return \'Der Client ist nicht erreichbar.\';\r\n                    } else if (self.regAsmPossible() === false) {\r\n                        return \'RegAsm.exe kann auf diesem Client nicht ausgeführt werden.\';\r\n                    } else {\r\n                        return \'Der Client ist bereit für Updates.\';\r\n                    }\r\n                });\r\n            }\r\n            var serverClientViewModel = new ClientViewModel();\r\n\r\n            var clientList = new ClientListViewModel();\r\n            clientList.serverViewModel(serverClientViewModel);\r\n            ko.applyBindings(clientList, document.getElementById(\'clientServerContainer\'));\r\n\r\n            var availableUpdatesViewModel = new AvailableUpdatesViewModel();\r\n            ko.applyBindings(availableUpdatesViewModel, document.getElementById(\'downloadAllOnlineAvailableUpdatesButton\'));\r\n\r\n            let allPendingDownloads ;\r\n            let totalNumberOfFilesToDownload ;\r\n            let numberOfDownloadedFiles;\r\n            let remainingPendingDownloads;\r\n\r\n            initUpdatedAssistent();\r\n\r\n            async function initUpdatedAssistent() {\r\n                window.updateAssistentClientsWithSoftware = await getClientsWithSoftware();\r\n                getClientsWithSoftwareAndSetMachineNameList();\r\n                setCashTerminalResetNeeded();\r\n                initDownloadState();\r\n                getServerUpdateReadyStatus();\r\n                window.updateAssistentNotificationMailIsSet = await checkIfNotifictionMailAddressIsSet();\r\n\r\n            }\r\n\r\n\r\n\r\n            async function initDownloadState() {\r\n                let pendingDownloadsFromServer = await getPendingDownloads();\r\n                const onlyDownloadsArray = pendingDownloadsFromServer.Downloads;\r\n                pendingDownloadsFromServer = onlyDownloadsArray;\r\n                if (pendingDownloadsFromServer.length < 1) {\r\n                    allPendingDownloads = JSON.stringify([]);\r\n                    localStorage.setItem(\"updateAssistentAllPendingDownloads\", allPendingDownloads);\r\n                }\r\n                let allPendingDownloadsStringified = localStorage.getItem(\"updateAssistentAllPendingDownloads\");\r\n                allPendingDownloads = JSON.parse(allPendingDownloadsStringified);\r\n                if (Number.isInteger(allPendingDownloads.length) === false) allPendingDownloads = [];\r\n                totalNumberOfFilesToDownload = allPendingDownloads.length;\r\n                numberOfDownloadedFiles = totalNumberOfFilesToDownload - pendingDownloadsFromServer.length;\r\n                if (numberOfDownloadedFiles < 1) numberOfDownloadedFiles = 0;\r\n                remainingPendingDownloads = pendingDownloadsFromServer;\r\n                if (remainingPendingDownloads.length > 0) {\r\n                    $(\'#progressBarParent\').show(500);\r\n                    $(\"#downloadAllOnlineAvailableUpdatesButton\").hide();\r\n                    $(\"#onlineAvailableUpdatesContainer\").hide();\r\n                    setProgressBar();\r\n                }\r\n            }\r\n\r\n            async function getClientsWithSoftwareAndSetMachineNameList() {\r\n                window.updateAssistentGetOnlineAvailableUpdates = await getOnlineAvailableUpdates();\r\n                if (window.updateAssistentGetOnlineAvailableUpdates.Success === false) {\r\n                    if (window.updateAssistentGetOnlineAvailableUpdates.ErrorMessage ===\r\n                        \"SELLEZO Dienst nicht erreichbar\") {\r\n                        $(\"#outOfService\").show();\r\n                    }\r\n                    $(\'#updateAssistentWaitIndicator\').hide();\r\n                    return;\r\n                }\r\n                availableUpdatesViewModel.onlineAvailableUpdates(window.updateAssistentGetOnlineAvailableUpdates);\r\n                const onlineAvailableUpdatesData = window.updateAssistentGetOnlineAvailable"+@"Updates.data;
                const onlineAvailableUpdatesText = onlineAvailableUpdatesData.map(x => x.Name + ' ' + x.Version);
                availableUpdatesViewModel.onlineAvailableUpdatesText(onlineAvailableUpdatesText);

                setDownloadsCountTextAndToggleDownloadButton();

                const offlineClients = getOfflineClientsList(window.updateAssistentClientsWithSoftware);
                const onlineClients = getOnlineClientsList(window.updateAssistentClientsWithSoftware);

                addClientsToObservableList(onlineClients);
                refreshOnlineAndReadyClients(onlineClients);
                addClientsToObservableList(offlineClients);

                const allClientsAreOffline = onlineClients.length === 0;
                if (allClientsAreOffline) {
                    toggleUpdateButtons();
                    $('#updateAssistentWaitIndicator').hide();
                    $('#updateAssistentContainer').css('visibility', 'visible');
                }
            }

            async function setCashTerminalResetNeeded() {

                const thresholdVersions = await getCashRegisterResetThresholdVersionsFromPcs();
                const thresholdProductNames = thresholdVersions.map(x => x.ApplicationName);
                const updates = await getUpdatesFromFilestore();
                const updatesForThresholdProducts = updates.filter(x => thresholdProductNames.includes(x.ProductName));
                const noUpdatesForThresholdProductsExists = updatesForThresholdProducts.length === 0;
                if (noUpdatesForThresholdProductsExists) {
                    clientList.CashTerminalResetNeeded(false);
                    return;
                }

                const noCashTerminalResetNeeded = await getOneInstallationWithThresholdVersionOrHigherExists();
                if (noCashTerminalResetNeeded) {
                    clientList.CashTerminalResetNeeded(false);
                    return;
                }

                const cashTerminalResetNeededBasedOnDbState = await checkCashTerminalResetNeededBasedOnDbState();
                clientList.CashTerminalResetNeeded(cashTerminalResetNeededBasedOnDbState);
            }

            function getOnlineClientsList(clientsWithSoftware) {
                const onlineClients = clientsWithSoftware.filter(function (client) {
                    return client.Status !== ClientStatus.Offline && client.Status !== ClientStatus.Unknown;
                });

                return onlineClients;
            }

            function getOfflineClientsList(clientsWithSoftware) {
                const offlineClients = clientsWithSoftware.filter(function (client) {
                    return client.Status === ClientStatus.Offline || client.Status === ClientStatus.Unknown;
                });

                return offlineClients;
            }

            function setDownloadsCountTextAndToggleDownloadButton() {
                const onlineAvailableDownloadsCount = window.updateAssistentGetOnlineAvailableUpdates.data.length;
                $('#onlineAvailableUpdatesCount').text(onlineAvailableDownloadsCount);
                if (onlineAvailableDownloadsCount === 0) {
                    $(""#downloadAllOnlineAvailableUpdatesButton"").hide();
                    $(""#onlineAvailableUpdatesContainer"").hide();
                } else {
                    $(""#downloadAllOnlineAvailableUpdatesButton"").show();
                    $(""#onlineAvailableUpdatesContainer"").show();
                }
            }

            function refreshOnlineAndReadyClients(onlineClients) {
                const clientsWithStatusReady = onlineClients.filter(client => client.Status === ClientStatus.Ready);
                const thereAreNoClientsToRefresh = clientsWithStatusReady.length === 0;
                if (thereAreNoClientsToRefresh) {
                    setClientsWithUpdates();
                    window.updateAssistentPendingClientRefreshs = [];
                } else {
                    window.updateAssistentPendingClientRefreshs = clientsWithStatusReady.map(client => client.MachineName);
                    window.updateAssistentPendingClientRefreshs.forEach(clientMachineName => refreshClientInfo(clientMachineName));
                }
            }

            function addClientsToObservableList(clients) {
                clients.forEach(function (client) {
                    const clientIsServerClient = client.MachineName.toLowerCase() === '");

            
            #line 488 "..\..\Views\UpdateAssistent\Index.cshtml"
                                                                                       Write(hostname);

            
            #line default
            #line hidden
WriteLiteral(@"'.toLowerCase();
                    var viewModel;
                    if (clientIsServerClient) {
                        viewModel = clientList.serverViewModel();
                    } else {
                        viewModel = new ClientViewModel();
                    }

                    viewModel.machineName(client.MachineName);
                    viewModel.softwareDtos(client.SoftwareDtos);
                    viewModel.updates(client.Updates);
                    viewModel.Status(client.Status);
                    viewModel.regAsmPossible(true);
                    viewModel.hasNoUpdates(false);
                    viewModel.updateInProgess(localStorage.getItem(client.MachineName + 'updateInProgress'));

                    if (clientIsServerClient === false) clientList.clientsList.push(viewModel);
                    else clientList.serverViewModel(viewModel);
                });
            }

            function getServerUpdateReadyStatus() {
                $.post(""");

            
            #line 513 "..\..\Views\UpdateAssistent\Index.cshtml"
                   Write(Url.Action("GetServerUpdateReady", "Files"));

            
            #line default
            #line hidden
WriteLiteral("\", { machineName: \'");

            
            #line 513 "..\..\Views\UpdateAssistent\Index.cshtml"
                                                                                 Write(hostname);

            
            #line default
            #line hidden
WriteLiteral(@"'.toLowerCase() })
                    .done(function(response) {
                        if (response.Success) {
                            clientList.serverDatabasesBackupStatus(response.ServerUpdateReady);
                            serverUpdateReadyStatus(response.ServerUpdateReady.every(x => x.Ready === true));
                        } else {
                            clientList.serverDatabasesBackupStatus(response.ServerUpdateReady);
                            serverUpdateReadyStatus(false);
                        }
                    });
            }

            async function mapUpdatesToClients() {
                var updatesFromFileStore = await getUpdatesFromFilestore();

                var isUpdateForClient = (softwareDto, update) => {
                    if (softwareDto.Name.includes(""Fiskal Cloud Connector"")) softwareDto.Name = ""Fiskal Cloud Connector"";
                    const namesAreEqual = softwareDto.Name === update.ProductName;
                    const installedSoftwareVersion = softwareDto.Version;
                    const updateVersion = update.FileVersion;
                    let versionsAreNotEqual = installedSoftwareVersion !== updateVersion;

                    try {
                        if (compareVersions(installedSoftwareVersion, updateVersion) == 1) versionsAreNotEqual = false;
                    } catch (e) {
                        console.log(""Fehler beim Versionsvergleich."");
                    }

                    return namesAreEqual && versionsAreNotEqual;
                }

                window.updateAssistentClientsWithUpdates =
                    window.updateAssistentClientsWithSoftware.map(client => {

                        client.Updates = client.SoftwareDtos.map(softwareDto =>
                            updatesFromFileStore.find(update => isUpdateForClient(softwareDto, update))

                        ).filter(x => x !== void (0));

                        return client;
                    });
            }

            async function setClientsWithUpdates() {
                await mapUpdatesToClients();
                const machineNameList = window.updateAssistentClientsWithUpdates.map(client => client.MachineName);
                const clientsUpdateProgress = await getClientsUpdateProgress(machineNameList);
                const updatesInProgress = clientsUpdateProgress.length > 0;

                window.updateAssistentClientsWithUpdates.map(x => {

                    const clientIsServerClient = x.MachineName.toLowerCase() === '");

            
            #line 557 "..\..\Views\UpdateAssistent\Index.cshtml"
                                                                               Write(hostname);

            
            #line default
            #line hidden
WriteLiteral(@"'.toLowerCase();
                    var viewModel;
                    if (clientIsServerClient) {
                        viewModel = clientList.serverViewModel();
                    } else {
                        viewModel = clientList.clientsList().find(koClient => koClient.machineName() === x.MachineName);
                    }

                    viewModel.machineName(x.MachineName);
                    viewModel.regAsmPossible(x.RegAsmPossible);
                    viewModel.hasNoUpdates(x.Updates.length === 0 && viewModel.Status() !== ClientStatus.Offline);
                    viewModel.updatesCountTotal(x.Updates.length);
                    viewModel.updatesCountInstallCompleted(0);
                    viewModel.Status(x.Status);
                    localStorage.removeItem(x.MachineName + 'failedUpdateCount');
                    viewModel.hasFailedUpdate(false);
                    if (x.Updates !== void(0)) viewModel.updatesTooltipText(x.Updates.map(u => u.Alias).join(""\n""));
                    viewModel.updateInProgess(false);
                    localStorage.removeItem(x.MachineName + 'updateInProgress');


                    if (updatesInProgress) {
                        const clientDtos = clientsUpdateProgress.filter(client => client.MachineName === x.MachineName);
                        if (clientDtos.length > 0) {
                            const clientDto = clientDtos[0];
                            viewModel.updatesCountTotal(clientDto.UpdateCount);
                            viewModel.updatesCountInstallCompleted(viewModel.updatesCountTotal() -
                                clientDto.RemainingUpdatesCount);
                            viewModel.updateInProgess(true);
                            if (viewModel.Status() !== ClientStatus.Offline) {
                                viewModel.Status(ClientStatus.Installing);
                            }
                            $('#updateClients').prop(""disabled"", true);
                        }
                    }
                });

                toggleUpdateButtons();
                $('#updateAssistentWaitIndicator').hide();
                $('#updateAssistentContainer').css('visibility', 'visible');
            }

           async function checkIfNotifictionMailAddressIsSet() {
               const sellezoEmailAddress = await getSellezoEmailAddress();
               const updatesEmailAddress = await getUpdatesEmailAddress();

               try {
                   const areMailAddresses = [
                       sellezoEmailAddress.includes(""");

            
            #line 598 "..\..\Views\UpdateAssistent\Index.cshtml"
                                          Write(Html.Raw("@"));

            
            #line default
            #line hidden
WriteLiteral("\"),\r\n                       updatesEmailAddress.includes(\"");

            
            #line 599 "..\..\Views\UpdateAssistent\Index.cshtml"
                                              Write(Html.Raw("@"));

            
            #line default
            #line hidden
WriteLiteral(@""")
                   ];
                   let mailAddressIsSet = areMailAddresses.some(isMailAddress => isMailAddress === true);
                   return mailAddressIsSet;
               } catch(e)  {}

                   return false;
            }


            async function getSellezoEmailAddress() {
                return new Promise((resolve) => {
                    $.post(""");

            
            #line 609 "..\..\Views\UpdateAssistent\Index.cshtml"
                       Write(Url.Action("GetEmail", "Contact"));

            
            #line default
            #line hidden
WriteLiteral("\").done(function(response) {\r\n                        resolve(response.Object);\r\n                    });\r\n                });\r\n            }\r\n            \r\n\r\n            async function getUpdatesEmailAddress() {\r\n                return new Promise((resolve) => {\r\n                    $.post(\"");

            
            #line 615 "..\..\Views\UpdateAssistent\Index.cshtml"
                       Write(Url.Action("GetUpdatesEmail", "Contact"));

            
            #line default
            #line hidden
WriteLiteral("\").done(function(response) {\r\n                        resolve(response.Object);\r\n                    });\r\n                });\r\n            }\r\n\r\n            async function checkCashTerminalResetNeededBasedOnDbState() {\r\n                return new Promise((resolve) => {\r\n                $.post(\"");

            
            #line 620 "..\..\Views\UpdateAssistent\Index.cshtml"
                   Write(Url.Action("CashTerminalResetNeeded", "UpdateAssistent"));

            
            #line default
            #line hidden
WriteLiteral("\").done(function (response) {\r\n                    resolve(response);\r\n                    });\r\n                });\r\n            }\r\n\r\n            async function getCashRegisterResetThresholdVersionsFromPcs() {\r\n                return new Promise((resolve) => {\r\n                    $.post(\"");

            
            #line 624 "..\..\Views\UpdateAssistent\Index.cshtml"
                       Write(Url.Action("GetCashRegisterResetThresholdVersions", "UpdateAssistent"));

            
            #line default
            #line hidden
WriteLiteral("\").done(function(response) {\r\n                        resolve(JSON.parse(response));\r\n                    });\r\n                });\r\n            }\r\n\r\n            async function getOneInstallationWithThresholdVersionOrHigherExists() {\r\n                return new Promise((resolve) => {\r\n                    $.post(\"");

            
            #line 628 "..\..\Views\UpdateAssistent\Index.cshtml"
                       Write(Url.Action("OneInstallationWithThresholdVersionOrHigherExists", "UpdateAssistent"));

            
            #line default
            #line hidden
WriteLiteral("\").done(function(response) {\r\n                        resolve(response);\r\n                    });\r\n                });\r\n            }\r\n\r\n            async function getPendingDownloads() {\r\n                return new Promise((resolve) => {\r\n                    $.post(\"");

            
            #line 633 "..\..\Views\UpdateAssistent\Index.cshtml"
                       Write(Url.Action("GetPendingDownloads", "Files"));

            
            #line default
            #line hidden
WriteLiteral("\").done(function (response) {\r\n                        resolve(response);\r\n                    });\r\n                });\r\n            }\r\n\r\n            async function getOnlineAvailableUpdates() {\r\n                return new Promise((resolve) => {\r\n                    $.post(\"");

            
            #line 640 "..\..\Views\UpdateAssistent\Index.cshtml"
                       Write(Url.Action("GetSetupOffers", "Files"));

            
            #line default
            #line hidden
WriteLiteral("\", { allSetups: false }).done(function (response) {\r\n                        resolve(response);\r\n                    });\r\n                });\r\n            }\r\n\r\n            async function getClientsWithSoftware() {\r\n                return new Promise((resolve) => {\r\n                    $.post(\"");

            
            #line 646 "..\..\Views\UpdateAssistent\Index.cshtml"
                       Write(Url.Action("GetClientsWithSoftware", "UpdateAssistent"));

            
            #line default
            #line hidden
WriteLiteral("\", { token: new URLSearchParams(window.location.search).get(\"token\") }).done(function(response) {\r\n                        resolve(response);\r\n                    });\r\n                });\r\n            }\r\n\r\n            async function getUpdatesFromFilestore() {\r\n                return new Promise((resolve) => {\r\n                    $.post(\"");

            
            #line 652 "..\..\Views\UpdateAssistent\Index.cshtml"
                       Write(Url.Action("GetUpdates", "Files"));

            
            #line default
            #line hidden
WriteLiteral("\").done(function (response) {\r\n                        resolve(response);\r\n                    });\r\n                });\r\n            }\r\n\r\n           function updateMachines(machineUpdateDtosParam) {\r\n                $.post(window.updateMachinesAction, { machineUpdateDtosParam: JSON.stringify(machineUpdateDtosParam) });\r\n            }\r\n\r\n            function refreshClientInfo(machineName) {\r\n                $.post(\"");

            
            #line 660 "..\..\Views\UpdateAssistent\Index.cshtml"
                   Write(Url.Action("RefreshClientInfo", "Clients"));

            
            #line default
            #line hidden
WriteLiteral("\", { machineName: machineName }).done(function() {\r\n                });\r\n            }\r\n\r\n            async function getClientsUpdateProgress(machineNames) {\r\n                return new Promise((resolve) => {\r\n                    $.post(\"");

            
            #line 664 "..\..\Views\UpdateAssistent\Index.cshtml"
                       Write(Url.Action("GetClientUpdatesInProgress", "Clients"));

            
            #line default
            #line hidden
WriteLiteral("\", { machineNames: JSON.stringify(machineNames)}).done(function (response) {\r\n                        resolve(JSON.parse(response.ClientUpadtesInProgress));\r\n                    });\r\n                });\r\n            }\r\n\r\n            function toggleUpdateButtons() {\r\n                setTimeout(function () {\r\n                    $(\'#updateSellezoServer\').prop(\"disabled\", true);\r\n                    $(\'#updateClients\').prop(\"disabled\", true);\r\n\r\n                    if (window.updateAssistentGetOnlineAvailableUpdates.data.length > 0) return;\r\n                    if (window.updateAssistentClientsWithUpdates === void (0)) return;\r\n                    if (clientList.CashTerminalResetNeeded()) return;\r\n\r\n                    toggleServerUpdateButton();\r\n                    toggleClientsUpdateButton();\r\n\r\n                    const allClientsWithZeroUpdatesOrUpdateInProgress = clientList.clientsList().every(function (client) {\r\n                        return client.updatesCountTotal() === 0 || client.updatesCountTotal() === void(0) || client.updateInProgess();\r\n                    });\r\n                    if (allClientsWithZeroUpdatesOrUpdateInProgress) {\r\n                        $('#updateClients').prop(\"disabled\", true);\r\n                    }\r\n                }, 1000);\r\n            }\r\n\r\n            function toggleClientsUpdateButton() {\r\n                const clientsWithOkColorAndReadyStatus = getClientsWithUpdatesAndRegasmPossible();\r\n                const minOneClientIsUpdateable = clientsWithOkColorAndReadyStatus.length > 0;\r\n                if (minOneClientIsUpdateable) $('#updateClients').prop(\"disabled\", false);\r\n            }\r\n\r\n            function toggleServerUpdateButton() {\r\n                const server = window.updateAssistentClientsWithUpdates.find(x => x.MachineName.toLowerCase() === \"");

            
            #line 691 "..\..\Views\UpdateAssistent\Index.cshtml"
                                                                                                                                                 Write(hostname);

            
            #line default
            #line hidden
WriteLiteral("\".toLowerCase());\r\n                if (server !== void(0) ) {\r\n                    const serverHasUpdates = server.Updates.length > 0;\r\n                    const noServerUpdateInProgess = clientList.serverViewModel().updateInProgess() === false || clientList.serverViewModel().updateInProgess() === null;\r\n                    const buttonEnableConditionsAllTrue = serverHasUpdates && noServerUpdateInProgess;\r\n                    if (buttonEnableConditionsAllTrue) $('#updateSellezoServer').prop(\"disabled\", false);\r\n                }\r\n            }\r\n\r\n            function getClientsWithUpdatesAndRegasmPossible() {\r\n                const clientsWithUpdates = window.updateAssistentClientsWithUpdates.filter(x => x.MachineName.toLowerCase() !== \"");

            
            #line 697 "..\..\Views\UpdateAssistent\Index.cshtml"
                                                                                                                                                                                    Write(hostname);

            
            #line default
            #line hidden
WriteLiteral("\".toLowerCase() && x.Updates.length > 0);\r\n                const clientsWithUpdatesAndRegasmPossible = clientsWithUpdates.filter(x => {\r\n                    const machine = clientList.clientsList().find(y => y.machineName() === x.MachineName);\r\n                    const regAsmPossible = machine.regAsmPossible() === true;\r\n                    return regAsmPossible;\r\n                });\r\n\r\n                return clientsWithUpdatesAndRegasmPossible;\r\n            }\r\n\r\n            $(\"#downloadAllOnlineAvailableUpdatesButton\").on(\"click\",function() {\r\n                $(\"#downloadAllOnlineAvailableUpdatesButton\").prop(\"disabled\", true);\r\n                const onlineAvailableUpdates = window.updateAssistentGetOnlineAvailableUpdates.data;\r\n                if (onlineAvailableUpdates.length < 1) return;\r\n                allPendingDownloads = onlineAvailableUpdates.map(x => x.SetupId);\r\n                localStorage.setItem(\"updateAssistentAllPendingDownloads\", JSON.stringify(allPendingDownloads));\r\n                totalNumberOfFilesToDownload = allPendingDownloads.length;\r\n                remainingPendingDownloads = allPendingDownloads;\r\n                numberOfDownloadedFiles = 0;\r\n                $(\'#progressBarParent\').s"+@"how(500);
                setProgressBar();
                $.post(window.downloadAll, { allSetups: false });
            });

            hub.client.SetupDownloadFinished =  (id, success) => {
                const update = window.updateAssistentGetOnlineAvailableUpdates.data.find(x => x.SetupId === id);
                remainingPendingDownloads = remainingPendingDownloads.filter(x => x !== id);
                numberOfDownloadedFiles = totalNumberOfFilesToDownload - remainingPendingDownloads.length;

                if (success) {
                    showSnackSidebarMessage(""Download erfolgreich"", update.Name + "" "" + update.Version, null, SnackSidebarMessageType.Success);
                }
                else {
                    const title = ""Download fehlgeschlagen"";
                    const content = update.Name + "" "" + update.Version;
                    window.addSidebarMessage({ id: (new Date()).getTime(), type: SnackSidebarMessageType.Error, title: title, content: content, link: """" });
                }

                setProgressBar();

                const allDownloadsFinished = remainingPendingDownloads.length === 0;
                if (allDownloadsFinished) {
                    $('#onlineAvailableUpdatesCount').text(0);
                    window.update"+@"AssistentClientsWithSoftware.forEach(x => {
                        window.updateAssistentPendingClientRefreshs.push(x.MachineName);
                        refreshClientInfo(x.MachineName);
                    });
                    $('#progressBar').text(""Downloads abgeschlossen"");
                    window.updateAssistentGetOnlineAvailableUpdates.data = [];
                    $(""#downloadAllOnlineAvailableUpdatesButton"").hide();
                    setTimeout(function () {
                        location.reload();
                    }, 3000);

                }
            }

            function setProgressBar() {
                const percentageComplete = numberOfDownloadedFiles / totalNumberOfFilesToDownload * 100;
                let startingPercentIfzero=0;
                if(numberOfDownloadedFiles === 0){
                    startingPercentIfzero=10;
                }
                $('#downloadProgess').text("" Setups werden geladen : "" + (percentageComplete + startingPercentIfzero) + ""%"");
                $('#progressBar').css('width', (percentageComplete + startingPercentIfzero) + '%');
                $('#progressBarText').text((numberOfDownloadedFiles ) + ' von ' + totalNumberOfFilesToDownload);
            }

            $('#clientServerContainer').on('click', '#updateSellezoServer',
                function() {
                    $('#updateSellezoServer').prop(""disabled"", true);
                    var serverHostName = """);

            
            #line 746 "..\..\Views\UpdateAssistent\Index.cshtml"
                                      Write(hostname);

            
            #line default
            #line hidden
WriteLiteral(@""";
                    const onlyServer =
                        window.updateAssistentClientsWithUpdates.filter(x => x.MachineName.toLowerCase() ===
                            serverHostName.toLowerCase());
                    const updates = onlyServer.flatMap(client => client.Updates);
                    const machineUpdateDtosParam = updates.map(x => {
                        return {
                            machineName: serverHostName,
                            Id: x.Id,
                            Status: onlyServer[0].Status
                        };
                    });
                    clientList.serverViewModel().updateInProgess(true);
                    clientList.serverViewModel().hasFailedUpdate(false);
                    localStorage.setItem(clientList.serverViewModel().machineName() + 'updateInProgress', true);
                    updateMachines(machineUpdateDtosParam);
                });

            $('#updateClients').click(function() {
                $('#updateClients').prop(""disabled"", true);
                const onlyOnlineAndUpd"+@"ateReadyClients = getClientsWithUpdatesAndRegasmPossible();

                const machineUpdateDtosParam = [];
                onlyOnlineAndUpdateReadyClients.forEach(x => x.Updates.forEach(y => {
                    var machineUpdateDto = {
                        machineName: x.MachineName,
                        Id: y.Id,
                        Status: x.Status
                    };
                    machineUpdateDtosParam.push(machineUpdateDto);
                }));

                const minOneOfflineClientToUpdate = machineUpdateDtosParam.some(x => x.Status === ClientStatus.Offline);
                const notificationMailNotSet = window.updateAssistentNotificationMailIsSet === false;
                if (minOneOfflineClientToUpdate && notificationMailNotSet) BootstrapDialog
                    .alert(""<p>Keine Benachrichtungs-Email hinterlegt!</p>""
                    + ""Es wird keine Benachrichtigung beim Abschluss der Updates von Offline Clients verschickt.""
                    + ""Dies ist nur ein Hinweis und hat <b>keinen</b> Einfluss auf den Update-Vorgang."");

                onlyOnlineAndUpdateReadyClients.forEach(x => {
                    var clientViewModel = clientList.clientsList().find(koClient => koClient.machineName() === x.MachineName);
                    clientViewModel.hasFailedUpdate(false);
                    if (clientViewModel.Status() !== ClientStatus.Offline && clientViewModel.Status() !== ClientStatus.Unknown) {
                        clientViewModel.updateInProgess(true);
                        localStorage.setItem(clientViewModel.machineName() + 'updateInProgress', true);
                    }
                });
                updateMachines(machineUpdateDtosParam);
            });

            $(document).on(""clientUpdated"",
                function(e) {
                    const machineNameIsInPendingList = window.updateAssistentPendingClientRefreshs.some(machineName => machineName === e.machineName);
                    const regAsmPossible = e.clientData.Client.RegAsmPossible;
                    window.clientRegAsmPossible.push({ machineName: e.machineName, regAsmPossible: regAsmPossible });
                    if (machineNameIsInPendingList) {
                        const remaingClientRefreshs = window.updateAssistentPendingClientRefreshs.filter(
                            machineName => machineName !== e.machineName);
                        window.updateAssistentPendingClientRefreshs = remaingClientRefreshs;
                        if (remaingClientRefreshs.length === 0) {
                            setClientsWithUpdates();
                        }
                    }
                });

            $(document).on(""clientStatusChanged"",
                function (e) {

                    let viewModel;
                    const clientIsServerClient = e.machineName.toLowerCase() === '");

            
            #line 812 "..\..\Views\UpdateAssistent\Index.cshtml"
                                                                               Write(hostname);

            
            #line default
            #line hidden
WriteLiteral(@"'.toLowerCase();

                    if (clientIsServerClient) {
                        viewModel = clientList.serverViewModel();
                    } else {
                        viewModel = clientList.clientsList().find(koClient => koClient.machineName() === e.machineName);
                    }
                    let machineWasRebootedRecently = true;
                    $.post(window.getMachineWasRebootedRecentlyAction, { machineName: e.machineName }).done(function(response) {
                        machineWasRebootedRecently = response.Object;
                        viewModel.MachineWasRebootedRecently(machineWasRebootedRecently);
                    });
                    let driveHasEnoughFreeSpace = true;
                    $.post(window.getDriveHasEnoughFreeSpaceAction, { machineName: e.machineName }).done(function(response) {
                        driveHasEnoughFreeSpace = response.Object;
                        viewModel.DriveHasEnoughFreeSpace(driveHasEnoughFreeSpace);
                    });

                    viewModel.MachineWasRebootedRecently(machineWasRebootedRecently);
                    viewModel.DriveHasEnoughFreeSpace(driveHasEnoughFreeSpace);

                    if (viewModel.Status() === ClientStatus.Offline || viewModel.Status() === ClientStatus.Unknown) {
                        refreshClientInfo(e.machineName);
                    }

                    if (viewModel.updateInProgess() !== true || e.status !== ClientStatus.Ready) {
                        viewModel.Status(e.status);
                    }

                    const countUpConditions = [
                        ClientStatus.InstallationCompleted,
                        ClientStatus.UnknownSetupError,
                        ClientStatus.InstallationFailed,
                        ClientStatus.RebootRequired
                    ];
                    if (countUpConditions.includes(e.status)) {
                        let updatesCountInstallCompleted = viewModel.updatesCountInstallCompleted();
                        updatesCountInstallCompleted++;
                        viewModel.updatesCountInstallCompleted(updatesCountInstallCompleted);
                    }

                    if (e.status === ClientStatus.InstallationCompleted) {
                        const updateName = e.process;
                        let machine = window.updateAssistentClientsWithUpdates.find(x => x.MachineName.toLowerCase() === e.machineName.toLowerCase());
                        let updates = machine.Updates;
                        let filteredUpdates = updates.filter(x => x.Alias !== updateName);
                        machine.Updates = filteredUpdates;
                        if (machine.Updates !== void (0)) viewModel.updatesTooltipText(machine.Updates.map(u => u.Alias).join(""\n""));

                    }

                    const updateFailedStatus = [
                        ClientStatus.UnknownSetupError,
                        ClientStatus.InstallationFailed,
                        ClientStatus.RebootRequired
                    ];
                    if (updateFailedStatus.includes(e.status)) {
                        let failedUpdateCount = localStorage.getItem(viewModel.machineName() + 'failedUpdateCount');
                        failedUpdateCount = typeof (failedUpdateCount) === ""number"" ? failedUpdateCount : 0;
                        failedUpdateCount++;
                        localStorage.setItem(viewModel.machineName() + 'failedUpdateCount', failedUpdateCount);

                    }

                    if (viewModel.updatesCountInstallCompleted() === viewModel.updatesCountTotal()) {
                        viewModel.updateInProgess(false);
                       localStorage.removeItem(viewModel.machineName() + 'updateInProgress');
                        let failedUpdateCount = localStorage.getItem(viewModel.machineName() + 'failedUpdateCount');
                        if (failedUpdateCount > 0) {
                            viewModel.hasFailedUpdate(true);
                            $('.sidebar').toggleClass('expanded',true);
                            viewModel.updatesCountInstallCompleted(0);
                            viewModel.hasNoUpdates(false);
                            let remainingUpdates = window.updateAssistentClientsWithUpdates.find(x => x.MachineName.toLowerCase() === e.machineName.toLowerCase()).Updates.length;
                            viewModel.updatesCountTotal(remainingUpdates);
                        } else {
                            viewModel.hasNoUpdates(true);
                            mapUpdatesToClients();

                        }

   "+@"                     localStorage.removeItem(viewModel.machineName() + 'failedUpdateCount');
                    }

                    if (e.status === ClientStatus.Offline) viewModel.hasNoUpdates(false);


                    if (e.status === ClientStatus.InstallationCompleted) {
                        const appsThatRequireRestartAfterInstall = ['vcs', 'eks', 'jps', 'fex'];
                        const process = e.process.toLowerCase();
                        const nameOfApp = appsThatRequireRestartAfterInstall.find(appName => process.includes(appName));
                        if (typeof nameOfApp !== ""string"") return;
                        const messageBody = `Die Anwendung ${nameOfApp.toUpperCase()} muss auf der Maschine [${e.machineName}] neu gestartet werden`;

                        showSnackSidebarMessage(""Anwendungsneustart erforderlich"", messageBody, null, SnackSidebarMessageType.Info);
                    }

                    toggleUpdateButtons();
                });

            try {
                const params = new Proxy(new URLSearchParams(window.location.search), {
                    get: (searchParams, prop) => searchParams.get(prop)
                });
                let token = params.token;
                let emailLinkHref = $(""#emailLink"").prop(""href"");
                emailLinkHref += ""?token="" + token;
                $(""#emailLink"").prop(""href"", emailLinkHref);
            } catch (e) {

            }


        });
    </script>
  ");
});
        }
    }
}
#pragma warning restore 1591
