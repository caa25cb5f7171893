namespace ASP {
    using System;
    using System.Web;
    using System.Web.Helpers;
    using System.Web.Mvc;
    using System.Web.Mvc.Ajax;
    using System.Web.Mvc.Html;
    using System.Web.Optimization;
    using System.Web.Routing;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.WebPages;
    using System.Web.WebPages.Html;
    
    #line 1 "..\..\Views\Files\Details.cshtml"

    #line default
    #line hidden
    
    #line 5 "..\..\Views\Files\Details.cshtml"
    using SYRATO.SELLEZO.ServerApp_.ViewModels;

    #line default
    #line hidden
    
    #line 2 "..\..\Views\Files\Details.cshtml"
    using SYRATO.SELLEZO.SharedContracts_;

    #line default
    #line hidden
    
    #line 3 "..\..\Views\Files\Details.cshtml"

    #line default
    #line hidden
    
    #line 4 "..\..\Views\Files\Details.cshtml"

    #line default
    #line hidden
    
    [System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("RazorGenerator", "2.0.0.0")]
    [System.Web.WebPages.PageVirtualPathAttribute("~/Views/Files/Details.cshtml")]
    public class _Page_Views_Files_Details_cshtml : System.Web.Mvc.WebViewPage<SYRATO.SELLEZO.ServerApp_.ViewModels.FileInformationViewModel> {
        #line hidden
        public _Page_Views_Files_Details_cshtml() {
        }
        protected global_asax ApplicationInstance {
            get {
                return ((global_asax)(this.Context.ApplicationInstance));
            }
        }
        public override void Execute() {
            
            #line 6 "..\..\Views\Files\Details.cshtml"
                    
    ViewBag.Title = Model.Alias;

            
            #line default
            #line hidden
WriteLiteral("\r\n\r\n<div");

WriteLiteral(" id=\"fileDetailsContainer\"");

WriteLiteral(">\r\n    <div");

WriteLiteral(" class=\"row\"");

WriteLiteral(">\r\n        <div");

WriteLiteral(" class=\"col-xs-12\"");

WriteLiteral(">\r\n            <h2");

WriteLiteral(" class=\"site-title\"");

WriteLiteral(">\r\n                <span");

WriteLiteral(" class=\"fa fa-file marginRight5\"");

WriteLiteral(" aria-hidden=\"true\"");

WriteLiteral("></span>\r\n                <label");

WriteLiteral(" class=\"fontWeightNormal\"");

WriteLiteral(" data-bind=\"text: title\"");

WriteLiteral("></label>\r\n            </h2>\r\n        </div>\r\n    </div>\r\n    <div");

WriteLiteral(" class=\"row\"");

WriteLiteral(">\r\n        <div");

WriteLiteral(" class=\"col-xs-12 col-sm-12 col-md-12 col-lg-12\"");

WriteLiteral(">\r\n            <div");

WriteLiteral(" class=\"panel panel-syrato\"");

WriteLiteral(">\r\n                <div");

WriteLiteral(" class=\"panel-heading clickable\"");

WriteLiteral(">\r\n                    <h3");

WriteLiteral(" class=\"panel-title\"");

WriteLiteral(">\r\n                        <span");

WriteLiteral(" class=\"mdi mdi-refresh marginRight5\"");

WriteLiteral(" aria-hidden=\"true\"");

WriteLiteral("></span>\r\n                        Aktualisierbare Computer\r\n                        <i");

WriteLiteral(" class=\"glyphicon glyphicon-chevron-up pull-right\"");

WriteLiteral(" aria-hidden=\"true\"");

WriteLiteral("></i>\r\n                    </h3>\r\n                </div>\r\n                <div");

WriteLiteral(" class=\"panel-body\"");

WriteLiteral(">\r\n                    <div");

WriteLiteral(" id=\"updateableClientsLoading\"");

WriteLiteral(" class=\"text-center\"");

WriteLiteral(">\r\n                        <span");

WriteLiteral(" class=\"fa fa-spinner fa-spin fa-3x fa-fw\"");

WriteLiteral("></span><br /><br />\r\n                        Es wird nach Computern gesucht...\r\n                    </div>\r\n                    <div");

WriteLiteral(" id=\"updateableClientsNotAvailable\"");

WriteLiteral(" class=\"text-center hidden\"");

WriteLiteral(">\r\n                        <span");

WriteLiteral(" class=\"mdi mdi-checkbox-marked-circle fa-3x text-success\"");

WriteLiteral(" aria-hidden=\"true\"");

WriteLiteral("></span><br />\r\n                        Ihre Computer sind auf dem neuesten Stand.\r\n                    </div>\r\n                    <div");

WriteLiteral(" id=\"updateableClientsAvailable\"");

WriteLiteral(" class=\"hidden\"");

WriteLiteral(">\r\n                        <p>\r\n                            <button");

WriteLiteral(" id=\"updateAll\"");

WriteLiteral(" type=\"button\"");

WriteLiteral(" class=\"btn btn-success\"");

WriteLiteral(">Alle verfügbaren aktualisieren</button>\r\n                            <span");

WriteLiteral(" data-bind=\"text: updateAllText\"");

WriteLiteral("></span>\r\n                        </p>\r\n                        <p");

WriteLiteral(" class=\"marginBottom20\"");

WriteLiteral(">\r\n                            <button");

WriteLiteral(" id=\"updateAllWithLogOff\"");

WriteLiteral(" type=\"button\"");

WriteLiteral(" class=\"btn btn-danger\"");

WriteLiteral(">Auswählen und mit Abmeldung aktualisieren</button>\r\n                            <span");

WriteLiteral(" data-bind=\"text: updateAllWithLogOffText\"");

WriteLiteral("></span>\r\n                        </p>\r\n                        <div");

WriteLiteral(" class=\"table-responsive\"");

WriteLiteral(">\r\n                            <table");

WriteLiteral(" id=\"updateableClientsTable\"");

WriteLiteral(" class=\"table vertical-middle\"");

WriteLiteral(" style=\"width: 100%\"");

WriteLiteral("></table>\r\n                        </div>\r\n                    </div>\r\n                </div>\r\n            </div>\r\n        </div>\r\n    </div>\r\n    <div");

WriteLiteral(" class=\"row\"");

WriteLiteral(">\r\n        <div");

WriteLiteral(" class=\"col-xs-12 col-sm-12 col-md-12 col-lg-12\"");

WriteLiteral(">\r\n            <div");

WriteLiteral(" class=\"panel panel-syrato\"");

WriteLiteral(">\r\n                <div");

WriteLiteral(" class=\"panel-heading clickable panel-collapsed\"");

WriteLiteral(">\r\n                    <h3");

WriteLiteral(" class=\"panel-title\"");

WriteLiteral(">\r\n                        <span");

WriteLiteral(" class=\"mdi mdi-download marginRight5\"");

WriteLiteral(" aria-hidden=\"true\"");

WriteLiteral("></span>\r\n                        Installierbare Computer\r\n                        <i");

WriteLiteral(" class=\"glyphicon glyphicon-chevron-down pull-right\"");

WriteLiteral(" aria-hidden=\"true\"");

WriteLiteral("></i>\r\n                    </h3>\r\n                </div>\r\n                <div");

WriteLiteral(" class=\"panel-body\"");

WriteLiteral(" style=\"display: none;\"");

WriteLiteral(">\r\n                    <div");

WriteLiteral(" data-bind=\"if: fileInformation().fileName() === \'Update_VCS.exe\'\"");

WriteLiteral(">\r\n                        <div");

WriteLiteral(" class=\"fa-15x marginBottom20 text-center\"");

WriteLiteral(">\r\n                            <span");

WriteLiteral(" class=\"fa fa-warning text-danger faa-flash animated faa-slow\"");

WriteLiteral("></span>\r\n                            Bitte beachten Sie, dass ein (silent)VCS - Setup nur auf Computern ausgeführt werden kann, auf denen VCS schon einmal installiert war.\r\n                            <span");

WriteLiteral(" class=\"fa fa-warning text-danger faa-flash animated faa-slow\"");

WriteLiteral("></span>\r\n                        </div>\r\n                    </div>\r\n                    <div");

WriteLiteral(" id=\"installableClientsLoading\"");

WriteLiteral(" class=\"text-center\"");

WriteLiteral(">\r\n                        <span");

WriteLiteral(" class=\"fa fa-spinner fa-spin fa-3x fa-fw\"");

WriteLiteral("></span><br /><br />\r\n                        Es wird nach Computern gesucht...\r\n                    </div>\r\n                    <div");

WriteLiteral(" id=\"installableClientsNotAvailable\"");

WriteLiteral(" class=\"text-center hidden\"");

WriteLiteral(">\r\n                        <span");

WriteLiteral(" class=\"mdi mdi-checkbox-marked-circle fa-3x text-success\"");

WriteLiteral(" aria-hidden=\"true\"");

WriteLiteral("></span><br />\r\n                        Ihre Computer sind auf dem neuesten Stand.\r\n                    </div>\r\n                    <div");

WriteLiteral(" id=\"installableClientsAvailable\"");

WriteLiteral(" class=\"hidden\"");

WriteLiteral(">\r\n                        <div");

WriteLiteral(" class=\"table-responsive\"");

WriteLiteral(">\r\n                            <table");

WriteLiteral(" id=\"installableClientsTable\"");

WriteLiteral(" class=\"table vertical-middle\"");

WriteLiteral(" style=\"width: 100%\"");

WriteLiteral("></table>\r\n                        </div>\r\n                    </div>\r\n                </div>\r\n            </div>\r\n        </div>\r\n    </div>\r\n    <div");

WriteLiteral(" class=\"row\"");

WriteLiteral(">\r\n        <div");

WriteLiteral(" class=\"col-xs-12 col-sm-6\"");

WriteLiteral(">\r\n            <div");

WriteLiteral(" class=\"panel panel-syrato\"");

WriteLiteral(">\r\n                <div");

WriteLiteral(" class=\"panel-heading clickable\"");

WriteLiteral(">\r\n                    <h3");

WriteLiteral(" class=\"panel-title\"");

WriteLiteral(">\r\n                        <span");

WriteLiteral(" class=\"mdi mdi-history marginRight5\"");

WriteLiteral(" aria-hidden=\"true\"");

WriteLiteral("></span>\r\n                        Protokoll\r\n                        <i");

WriteLiteral(" class=\"glyphicon glyphicon-chevron-up pull-right\"");

WriteLiteral(" aria-hidden=\"true\"");

WriteLiteral("></i>\r\n                    </h3>\r\n                </div>\r\n                <div");

WriteLiteral(" class=\"panel-body\"");

WriteLiteral(">\r\n");

            
            #line 87 "..\..\Views\Files\Details.cshtml"
                     Html.RenderPartial("_ProtocolPartial", ViewData["Action"] = @Url.Action("GetProtocol", "Protocol"));

            
            #line default
            #line hidden
WriteLiteral("\r\n                </div>\r\n            </div>\r\n        </div>\r\n        <div");

WriteLiteral(" class=\"col-xs-12 col-sm-6\"");

WriteLiteral(">\r\n            <div");

WriteLiteral(" class=\"panel panel-syrato\"");

WriteLiteral(">\r\n                <div");

WriteLiteral(" class=\"panel-heading clickable\"");

WriteLiteral(">\r\n                    <h3");

WriteLiteral(" class=\"panel-title\"");

WriteLiteral(">\r\n                        <span");

WriteLiteral(" class=\"fa fa-pencil marginRight5\"");

WriteLiteral(" aria-hidden=\"true\"");

WriteLiteral("></span>\r\n                        <span");

WriteLiteral(" data-bind=\"text: editSetupText\"");

WriteLiteral("></span>\r\n                        <i");

WriteLiteral(" class=\"glyphicon glyphicon-chevron-up pull-right\"");

WriteLiteral(" aria-hidden=\"true\"");

WriteLiteral("></i>\r\n                    </h3>\r\n                </div>\r\n                <div");

WriteLiteral(" class=\"panel-body\"");

WriteLiteral(">\r\n                    <div");

WriteLiteral(" class=\"form-horizontal\"");

WriteLiteral(">\r\n                        <div");

WriteLiteral(" class=\"form-group\"");

WriteLiteral(">\r\n                            <label");

WriteLiteral(" class=\"control-label col-md-4\"");

WriteLiteral(">Hersteller</label>\r\n                            <div");

WriteLiteral(" class=\"col-md-8\"");

WriteLiteral(">\r\n                                <input");

WriteLiteral(" class=\"form-control\"");

WriteLiteral(" readonly=\"readonly\"");

WriteLiteral(" data-bind=\"value: fileInformation().companyName()\"");

WriteLiteral(" />\r\n                            </div>\r\n                        </div>\r\n                        <div");

WriteLiteral(" class=\"form-group\"");

WriteLiteral(">\r\n                            <label");

WriteLiteral(" class=\"control-label col-md-4\"");

WriteLiteral(">SYRATO-Produkte</label>\r\n                            <div");

WriteLiteral(" class=\"col-md-8\"");

WriteLiteral(">\r\n                                <textarea");

WriteLiteral(" class=\"form-control\"");

WriteLiteral(" rows=\"3\"");

WriteLiteral(" readonly=\"readonly\"");

WriteLiteral(" data-bind=\"text: syratoProductsText\"");

WriteLiteral("></textarea>\r\n                            </div>\r\n                        </div>\r\n                        <div");

WriteLiteral(" class=\"form-group\"");

WriteLiteral(">\r\n                            <label");

WriteLiteral(" class=\"control-label col-md-4\"");

WriteLiteral(">Dateigröße</label>\r\n                            <div");

WriteLiteral(" class=\"col-md-8\"");

WriteLiteral(">\r\n                                <input");

WriteLiteral(" class=\"form-control col-md-8\"");

WriteLiteral(" readonly=\"readonly\"");

WriteLiteral(" data-bind=\"value: dataSizeText\"");

WriteLiteral(" />\r\n                            </div>\r\n                        </div>\r\n                    </div>\r\n                    <form");

WriteLiteral(" id=\"editForm\"");

WriteLiteral(" method=\"POST\"");

WriteLiteral(">\r\n");

WriteLiteral("                        ");

            
            #line 126 "..\..\Views\Files\Details.cshtml"
                   Write(Html.AntiForgeryToken());

            
            #line default
            #line hidden
WriteLiteral("\r\n                        <div");

WriteLiteral(" class=\"form-horizontal\"");

WriteLiteral(">\r\n");

WriteLiteral("                            ");

            
            #line 128 "..\..\Views\Files\Details.cshtml"
                       Write(Html.ValidationSummary(true, "", new { @class = "text-danger" }));

            
            #line default
            #line hidden
WriteLiteral("\r\n                            <input");

WriteLiteral(" data-val=\"true\"");

WriteLiteral(" data-val-required=\"The Id field is required.\"");

WriteLiteral(" id=\"Id\"");

WriteLiteral(" name=\"Id\"");

WriteLiteral(" type=\"hidden\"");

WriteLiteral(" data-bind=\"value: fileInformation().id()\"");

WriteLiteral(">\r\n                            <div");

WriteLiteral(" class=\"form-group\"");

WriteLiteral(">\r\n                                <label");

WriteLiteral(" class=\"control-label col-md-4\"");

WriteLiteral(" for=\"Alias\"");

WriteLiteral(">Alias</label>\r\n                                <div");

WriteLiteral(" class=\"col-md-8\"");

WriteLiteral(">\r\n                                    <input");

WriteLiteral(" class=\"form-control\"");

WriteLiteral(" id=\"Alias\"");

WriteLiteral(" name=\"Alias\"");

WriteLiteral(" type=\"text\"");

WriteLiteral(" data-bind=\"value: fileInformation().alias()\"");

WriteLiteral(">\r\n                                    <span");

WriteLiteral(" class=\"field-validation-valid text-danger\"");

WriteLiteral(" data-valmsg-for=\"Alias\"");

WriteLiteral(" data-valmsg-replace=\"true\"");

WriteLiteral("></span>\r\n                                </div>\r\n                            </div>\r\n\r\n                            <div");

WriteLiteral(" class=\"form-group\"");

WriteLiteral(">\r\n                                <label");

WriteLiteral(" class=\"control-label col-md-4\"");

WriteLiteral(" for=\"Parameters\"");

WriteLiteral(">Startparameter</label>\r\n                                <div");

WriteLiteral(" class=\"col-md-8\"");

WriteLiteral(">\r\n                                    <input");

WriteLiteral(" class=\"form-control\"");

WriteLiteral(" id=\"Parameters\"");

WriteLiteral(" name=\"Parameters\"");

WriteLiteral(" type=\"text\"");

WriteLiteral(" data-bind=\"value: fileInformation().parameters()\"");

WriteLiteral(">\r\n                                    <span");

WriteLiteral(" class=\"field-validation-valid text-danger\"");

WriteLiteral(" data-valmsg-for=\"Parameters\"");

WriteLiteral(" data-valmsg-replace=\"true\"");

WriteLiteral("></span>\r\n                                </div>\r\n                            </div>\r\n\r\n                            <div");

WriteLiteral(" class=\"form-group\"");

WriteLiteral(">\r\n                                <div");

WriteLiteral(" class=\"col-xs-12\"");

WriteLiteral(">\r\n                                    <div");

WriteLiteral(" class=\"pull-right\"");

WriteLiteral(">\r\n                                        <button");

WriteLiteral(" type=\"submit\"");

WriteLiteral(" value=\"Speichern\"");

WriteLiteral(" class=\"btn btn-primary\"");

WriteLiteral("><span");

WriteLiteral(" class=\"fa fa-save\"");

WriteLiteral("></span> Speichern</button>\r\n                                        <a");

WriteAttribute("href", Tuple.Create(" href=\"", 9208), Tuple.Create("\"", 9244)
            
            #line 155 "..\..\Views\Files\Details.cshtml"
, Tuple.Create(Tuple.Create("", 9215), Tuple.Create<System.Object, System.Int32>(Url.Action("Index", "Files")
            
            #line default
            #line hidden
, 9215), false)
);

WriteLiteral(" class=\"btn btn-default\"");

WriteLiteral("><span");

WriteLiteral(" class=\"fa fa-ban\"");

WriteLiteral("></span> Abbrechen</a>\r\n                                    </div>\r\n                                </div>\r\n                            </div>\r\n                        </div>\r\n                    </form>\r\n                </div>\r\n            </div>\r\n        </div>\r\n    </div>\r\n</div>\r\n\r\n<div");

WriteLiteral(" class=\"modal fade\"");

WriteLiteral(" id=\"clientSelectionModal\"");

WriteLiteral(" role=\"dialog\"");

WriteLiteral(">\r\n    <div");

WriteLiteral(" class=\"modal-dialog modal-lg\"");

WriteLiteral(" role=\"document\"");

WriteLiteral(">\r\n        <div");

WriteLiteral(" class=\"modal-content\"");

WriteLiteral(">\r\n            <div");

WriteLiteral(" class=\"modal-header\"");

WriteLiteral(">\r\n                <button");

WriteLiteral(" type=\"button\"");

WriteLiteral(" class=\"close\"");

WriteLiteral(" data-dismiss=\"modal\"");

WriteLiteral(" aria-label=\"Close\"");

WriteLiteral("><span");

WriteLiteral(" aria-hidden=\"true\"");

WriteLiteral(">&times;</span></button>\r\n                <h4");

WriteLiteral(" class=\"modal-title\"");

WriteLiteral(" id=\"myModalLabel\"");

WriteLiteral(" data-bind=\"text: modalTitleText\"");

WriteLiteral("></h4>\r\n            </div>\r\n            <div");

WriteLiteral(" class=\"modal-body row\"");

WriteLiteral(">\r\n                <div");

WriteLiteral(" data-bind=\"foreach:$root.clients\"");

WriteLiteral(">\r\n                    <div");

WriteLiteral(" class=\"col-md-6\"");

WriteLiteral(">\r\n                        <div");

WriteLiteral(" class=\"marginLeft-1ex marginRight-1ex\"");

WriteLiteral(">\r\n                            <input");

WriteLiteral(" type=\"checkbox\"");

WriteLiteral(" class=\"selectClientClass\"");

WriteLiteral(" data-bind=\"attr: { \'id\': labelId }, checked: $root.checkedClients, checkedValue: " +
"machineName\"");

WriteLiteral(" />\r\n                            <span");

WriteLiteral(" class=\"fa fa-desktop marginRight5\"");

WriteLiteral("></span>\r\n                            <label");

WriteLiteral(" data-bind=\"text: machineName, attr: {\'for\': labelId}\"");

WriteLiteral("></label>\r\n                            <div");

WriteLiteral(" class=\"tooltip\"");

WriteLiteral(">\r\n                                <span");

WriteLiteral(" class=\"mdi mdi-information-outline\"");

WriteLiteral("></span>\r\n                                <div");

WriteLiteral(" class=\"tooltiptext\"");

WriteLiteral(">\r\n                                    <dl");

WriteLiteral(" class=\"dl-horizontal\"");

WriteLiteral(">\r\n                                        <dt>Status</dt>\r\n                                        <dd");

WriteLiteral(" data-bind=\"text: status\"");

WriteLiteral("></dd>\r\n                                        <dt>Ip Adresse</dt>\r\n                                        <dd");

WriteLiteral(" data-bind=\"text: ipAddress\"");

WriteLiteral("></dd>\r\n                                        <dt>Betriebssystem</dt>\r\n                                        <dd");

WriteLiteral(" data-bind=\"text: osName\"");

WriteLiteral("></dd>\r\n                                        <dt>.NetFramework</dt>\r\n                                        <dd");

WriteLiteral(" data-bind=\"text: netFrameworkVersion\"");

WriteLiteral("></dd>\r\n                                    </dl>\r\n                                </div>\r\n                            </div>\r\n                        </div>\r\n                    </div>\r\n                </div>\r\n            </div>\r\n            <div");

WriteLiteral(" class=\"modal-footer\"");

WriteLiteral(">\r\n                <button");

WriteLiteral(" type=\"button\"");

WriteLiteral(" id=\"clientSelectionConfirm\"");

WriteLiteral(" class=\"btn btn-primary\"");

WriteLiteral(">Setup auf ausgewählten Clients mit Abmeldung ausführen</button>\r\n                <button");

WriteLiteral(" type=\"button\"");

WriteLiteral(" class=\"btn btn-default\"");

WriteLiteral(" data-dismiss=\"modal\"");

WriteLiteral(">Abbrechen</button>\r\n            </div>\r\n        </div>\r\n    </div>\r\n</div>\r\n\r\n");

            
            #line 192 "..\..\Views\Files\Details.cshtml"
DefineSection("Scripts", () => {

            
            #line default
            #line hidden
WriteLiteral("\r\n");

WriteLiteral("    ");

            
            #line 194 "..\..\Views\Files\Details.cshtml"
Write(Scripts.Render("~/bundles/fileDetails"));

            
            #line default
            #line hidden
WriteLiteral("\r\n");

WriteLiteral("    ");

            
            #line 195 "..\..\Views\Files\Details.cshtml"
Write(Scripts.Render("~/bundles/clientSelection"));

            
            #line default
            #line hidden
WriteLiteral("\r\n<script");

WriteLiteral(" type=\"text/javascript\"");

WriteLiteral(">\r\n\t\t$(document).ready(function () {\r\n\t\t\tlet modelObject = ");

            
            #line 197 "..\..\Views\Files\Details.cshtml"
                         Write(Html.Raw(Json.Encode(Model)));

            
            #line default
            #line hidden
WriteLiteral(";\r\n\r\n\t\t\t$(document).on(\'hubConnectionEstablished\',\r\n\t\t\t\tfunction() {\r\n\t\t\t\t\tfileDetailsInitializer.initFileDetailsViewModel(modelObject);\r\n\t\t\t\t\tclientSelectionInitializer.initClientSelectionViewModel(modelObject);\r\n\t\t\t\t});\r\n\t\t\t$.fn.dataTable.moment(\"DD.MM.YYYY HH:mm:ss\");\r\n\t\t\tvar products = ");

            
            #line 204 "..\..\Views\Files\Details.cshtml"
                      Write(Html.Raw(Json.Encode(Model.SyratoProducts)));

            
            #line default
            #line hidden
WriteLiteral(",\r\n\t\t\t\t$updateableClientsTable = $(\"#updateableClientsTable\"),\r\n\t\t\t\t$updateAllBtn = $(\"#updateAll\"),\r\n\t\t\t\t$updateAllWithLogOffBtn = $(\"#updateAllWithLogOff\"),\r\n\t\t\t\tupdateableClients = new Array(),\r\n                serverUpdateReady,\r\n\t\t\t\tupdateableClientsTableInitComplete = false,\r\n\t\t\t\tupdateableClientsTable = $updateableClientsTable.DataTable({\r\n\t\t\t\t\tlanguage: { url: \"");

            
            #line 212 "..\..\Views\Files\Details.cshtml"
                               Write(Url.Content("~/Content/DataTables/German.json"));

            
            #line default
            #line hidden
WriteLiteral("\" },\r\n\t\t\t\t\tlengthMenu: [[5, 10, 25, 50, -1], [5, 10, 25, 50, \"Alle\"]],\r\n\t\t\t\t\tprocessing: true,\r\n\t\t\t\t\tstateSave: true,\r\n\t\t\t\t\tcolumns:\r\n\t\t\t\t\t[\r\n\t\t\t\t\t\t{ data: \"Status\", title: \"Status\" },\r\n\t\t\t\t\t\t{ data: \"MachineName\", title: \"Computer\" },\r\n\t\t\t\t\t\t{ data: \"IpAddress\", title: \"IP-Adresse\" },\r\n\t\t\t\t\t\t{ data: \"Version\", title: \"Version\" },\r\n\t\t\t\t\t\t{ data: null, title: \"\", searchable: false, orderable: false, className: \"text-right\" }\r\n\t\t\t\t\t],\r\n\t\t\t\t\tcolumnDefs: [\r\n\t\t\t\t\t\t{\r\n\t\t\t\t\t\t\ttargets: 0,\r\n\t\t\t\t\t\t\trender: function (data, type) {return renderStatusColumn(data,type);}\r\n\t\t\t\t\t\t},\r\n\t\t\t\t\t\t{\r\n\t\t\t\t\t\t\ttargets: 4,\r\n\t\t\t\t\t\t\trender: function (data) {\r\n                                var isReady = data.Status === ClientStatus.Ready;\r\n                                let driveHasEnoughFreeSpace = data.DriveHasEnoughFreeSpace;\r\n                                let machineWasRebootedRecently = data.MachineWasRebootedRecently;\r\n                                let isOffline = data.Status === ClientStatus.Offline || data.Status === ClientStatus.Unknown;\r\n                                if (isReady && (driveHasEnoughFreeSpace || machineWasRebootedRecently)) {\r\n                                    return \'<div class=\"ampelDiv\" style=\"position: absolute\"><span class=\"css-ampel-quer ampelgelb\' + \'\"><span></span></span>\' +\r\n                                        \'<span class=\"ampelSpinner fa fa-spinner fa-spin fa-3x fa-fw\" style=\"zoom: 80%; \' + (isOffline ? \'display: none\' : \'\') + \'\"></span><br /><br /></div>\' +\r\n                                        \'<button type=\"button\" class=\"btn btn-sm btn-primary marginRight5 details\"><span class=\"mdi mdi-information-outline\"></span> Details</button>\' +\r\n                                        \'<button type=\"button\" class=\"btn btn-sm btn-success marginRight5 update\" disabled><span class=\"mdi mdi-refresh\"></span> Aktualisieren</button>\' +\r\n                                        \'<button type=\"button\" class=\"btn btn-sm btn-danger logOffUpdate\" disabled><span class=\"mdi mdi-refresh\"></span> Aktualisieren mit Abmeldung</button>\';\r\n                                }\r\n                                return  \'<div class=\"ampelDiv\" style=\"position: absolute\"><span class=\"css-ampel-quer \' + (isReady ? \'ampelgruen\' : \'ampelrot\') + \'\"><span></span></span>\' +\r\n                                    \'<span class=\"ampelSpinner fa fa-spinner fa-spin fa-3x fa-fw\" style=\"zoom: 80%; \' + (isOffline ? \'display: none\' : \'\') + \'\"></span><br /><br /></div>\' +\r\n                                    \'<button type=\"button\" class=\"btn btn-sm btn-primary marginRight5 details\"><span class=\"mdi mdi-information-outline\"></span> Details</button>\' +\r\n                                    \'<button type=\"button\" class=\"btn btn-sm btn-success marginRight5 update\" disabled><span class=\"mdi mdi-refresh\"></span> Aktualisieren</button>\' +\r\n                                    \'<button type=\"button\" class=\"btn btn-sm btn-danger logOffUpdate\" disabled><span class=\"mdi mdi-refresh\"></span> Aktualisieren mit Abmeldung</button>\';\r\n\t\t\t\t\t\t\t}\r\n\t\t\t\t\t\t}\r\n\t\t\t\t\t],\r\n\t\t\t\t\tajax: function (data, callback, settings) {\r\n\r\n\t\t\t\t\t\t$.post(window.getClientsToUpdateAction,{ products: products })\r\n\t\t\t\t\t\t\t.done(function (response) {\r\n\t\t\t\t\t\t\t\tif (response.Success === false) {\r\n\t\t\t\t\t\t\t\t\tsettings.sAjaxDataProp = \"\";\r\n\t\t\t\t\t\t\t\t\tcallback([]);\r\n\t\t\t\t\t\t\t\t\tBootstrapDialog.alert(response.ErrorMessage);\r\n\t\t\t\t\t\t\t\t} else {\r\n\t\t\t\t\t\t\t\t\tupdateableClients = response;\r\n\t\t\t\t\t\t\t\t\t$(\"#updateableClientsLoading\").addClass(\"hidden\");\r\n\t\t\t\t\t\t\t\t\t$(\"#updateableClientsNotAvailable\").addClass(\"hidden\");\r\n\t\t\t\t\t\t\t\t\thandleClientsStatus();\r\n\t\t\t\t\t\t\t\t\t$(\"#updateableClientsAvailable\").removeClass(\"hidden\");\r\n\t\t\t\t\t\t\t\t\tsettings.sAjaxDataProp = \"\";\r\n\t\t\t\t\t\t\t\t\tcallback(response);\r\n");

WriteLiteral("\r\n                                    $.post(\"");

            
            #line 252 "..\..\Views\Files\Details.cshtml"
                                       Write(Url.Action("GetServerUpdateReady", "Files"));

            
            #line default
            #line hidden
WriteLiteral("\")\r\n                                        .done(function(response) {\r\n                                            if (response.Success) {\r\n                                                serverUpdateReady = response.ServerUpdateReady.every(x => x.Ready === true);\r\n                                            } else {\r\n                                                serverUpdateReady = false;\r\n                                            }\r\n                                            updateableClients.forEach(function(client) {\r\n                                                $.post(\"");

            
            #line 262 "..\..\Views\Files\Details.cshtml"
                                                   Write(Url.Action("GetClientUpdateReady", "Files"));

            
            #line default
            #line hidden
WriteLiteral("\", { machineName: client.MachineName });\r\n                                            });\r\n                                        });\r\n                                }\r\n\t\t\t\t\t\t\t})\r\n\t\t\t\t\t\t\t.fail(function (jqxhr, textStatus, error) {\r\n\t\t\t\t\t\t\t\tBootstrapDialog.alert(error);\r\n\t\t\t\t\t\t\t});\r\n\t\t\t\t\t},\r\n\t\t\t\t\tinitComplete: function() {\r\n\t\t\t\t\t\tupdateableClientsTableInitComplete = true;\r\n\t\t\t\t\t}\r\n\t\t\t\t});\r\n\r\n\t\t\t$(\'#clientSelectionConfirm\').click(function() {\r\n\t\t\t\tvar selectedClients = clientSelectionInitializer.getCheckedClients();\r\n\t\t\t\tif (_.some(selectedClients)) {\r\n\t\t\t\t\tvar clients = selectedClients.join(\", \");\r\n\r\n\t\t\t\t\t$.snackbar({\r\n\t\t\t\t\t\tcontent:\r\n\t\t\t\t\t\t\t\'<span class=\"mdi mdi-information-variant\"></span> Für folgende Clients werden die User für die ausstehenden Updates abgemeldet: \' +\r\n\t\t\t\t\t\t\t\tclients,\r\n\t\t\t\t\t\thtmlAllowed: true,\r\n\t\t\t\t\t\ttimeout: 10000\r\n\t\t\t\t\t});\r\n\r\n\t\t\t\t\t$.post(window.updateClientsWithLogOffAction, { clients: selectedClients, fileId: \"");

            
            #line 298 "..\..\Views\Files\Details.cshtml"
                                                                                                              Write(Model.Id);

            
            #line default
            #line hidden
WriteLiteral("\" })\r\n\t\t\t\t\t\t.done(function(response) {\r\n\t\t\t\t\t\t\t$(\'#clientSelectionModal\').modal(\'toggle\');\r\n\t\t\t\t\t\t});\r\n\t\t\t\t}\r\n\t\t\t});\r\n\r\n\t\t\tvar $installableClientsTable = $(\"#installableClientsTable\"),\r\n\t\t\t\tinstallableClients = new Array(),\r\n\t\t\t\tinstallableClientsTableInitComplete = false,\r\n\t\t\t\tinstallableClientsTable = $installableClientsTable.DataTable({\r\n\t\t\t\t\tlanguage: { url: \"");

            
            #line 306 "..\..\Views\Files\Details.cshtml"
                               Write(Url.Content("~/Content/DataTables/German.json"));

            
            #line default
            #line hidden
WriteLiteral("\" },\r\n\t\t\t\t\tlengthMenu: [[5, 10, 25, 50, -1], [5, 10, 25, 50, \"Alle\"]],\r\n\t\t\t\t\tprocessing: true,\r\n\t\t\t\t\tstateSave: true,\r\n\t\t\t\t\tcolumns:\r\n\t\t\t\t\t[\r\n\t\t\t\t\t\t{ data: \"Status\", title: \"Status\" },\r\n\t\t\t\t\t\t{ data: \"MachineName\", title: \"Computer\" },\r\n\t\t\t\t\t\t{ data: \"IpAddress\", title: \"IP-Adresse\" },\r\n\t\t\t\t\t\t{ data: null, title: \"\", searchable: false, orderable: false, className: \"text-right\" }\r\n\t\t\t\t\t],\r\n\t\t\t\t\tcolumnDefs: [\r\n\t\t\t\t\t\t{\r\n\t\t\t\t\t\t\ttargets: 0,\r\n\t\t\t\t\t\t\trender: function (data, type) {return renderStatusColumn(data,type);}\r\n\t\t\t\t\t\t},\r\n\t\t\t\t\t\t{\r\n\t\t\t\t\t\t\ttargets: 3,\r\n\t\t\t\t\t\t\trender: function (data) {\r\n\t\t\t\t\t\t\t\tvar isReady = data.Status === ClientStatus.Ready;\r\n\t\t\t\t\t\t\t\treturn \'<button type=\"button\" class=\"btn btn-sm btn-primary marginRight5 details\"><span class=\"mdi mdi-information-outline\"></span> Details</button>\' +\r\n\t\t\t\t\t\t\t\t\t\'<button type=\"button\" class=\"btn btn-sm btn-success marginRight5 install\"\' + (isReady ? \'\' : \'disabled\') + \'><span class=\"mdi mdi-download\"></span> Installieren</button>\' +\r\n\t\t\t\t\t\t\t\t\t\'<button type=\"button\" class=\"btn btn-sm btn-danger logOffInstall\"\' + (isReady ? \'\' : \'disabled\') + \'><span class=\"mdi mdi-download\"></span> Installieren mit Abmeldung</button>\';\r\n\t\t\t\t\t\t\t}\r\n\t\t\t\t\t\t}\r\n\t\t\t\t\t],\r\n\t\t\t\t\tajax: function (data, callback, settings) {\r\n\t\t\t\t\t\t$.post(window.getInstallableClientsAction,{ products: products })\r\n\t\t\t\t\t\t\t.done(function (response) {\r\n\t\t\t\t\t\t\t\tif (response.Success === false) {\r\n\t\t\t\t\t\t\t\t\tsettings.sAjaxDataProp = \"\";\r\n\t\t\t\t\t\t\t\t\tcallback([]);\r\n\t\t\t\t\t\t\t\t\tBootstrapDialog.alert(response.ErrorMessage);\r\n\t\t\t\t\t\t\t\t} else {\r\n\t\t\t\t\t\t\t\t\tinstallableClients = response.Object;\r\n\t\t\t\t\t\t\t\t\t$(\"#installableClientsLoading\").addClass(\"hidden\");\r\n\t\t\t\t\t\t\t\t\t$(\"#installableClientsNotAvailable\").addClass(\"hidden\");\r\n\t\t\t\t\t\t\t\t\t$(\"#installableClientsAvailable\").removeClass(\"hidden\");\r\n\r\n\t\t\t\t\t\t\t\t\tsettings.sAjaxDataProp = \"\";\r\n\t\t\t\t\t\t\t\t\tcallback(response.Object);\r\n\t\t\t\t\t\t\t\t}\r\n\t\t\t\t\t\t\t})\r\n\t\t\t\t\t\t\t.fail(function (jqxhr, textStatus, error) {\r\n\t\t\t\t\t\t\t\tBootstrapDialog.alert(error);\r\n\t\t\t\t\t\t\t});\r\n\t\t\t\t\t},\r\n\t\t\t\t\tinitComplete: function() {\r\n\t\t\t\t\t\tinstallableClientsTableInitComplete = true;\r\n\t\t\t\t\t\tsetTimeout(function () { checkHubAndRefreshInstallableClientsStatus(); },1000);\r\n\t\t\t\t\t}\r\n\t\t\t\t});\r\n            var clientsRegAsmList = [];\r\n            hub.client.clientRegAsmPossible = function(machineName, regAsmPossible) {\r\n                clientsRegAsmList.push({ MachineName: machineName, RegAsmPossible: regAsmPossible });\r\n\r\n                drawAmpels();\r\n            }\r\n\r\n            function drawAmpels(parameters) {\r\n\r\n                clientsRegAsmList.forEach(function(clientRegAsm) {\r\n                    try {\r\n                        let clientIndex = updateableClients.findIndex(function (client) {\r\n                            return client.MachineName === clientRegAsm.MachineName;\r\n                        });\r\n                        updateableClients[clientIndex].RegAsmPossible = clientRegAsm.RegAsmPossible;\r\n                        let updateableClient = updateableClients[clientIndex];\r\n\r\n                        let rows = $(\'table#updateableClientsTable > tbody > tr\');\r\n                        let rowToEdit = rows.filter(function () {\r\n                            let textContent = this.children[1].textContent;\r\n                            return textContent === clientRegAsm.MachineName;\r\n                        });\r\n                        let td = rowToEdit.children(\'.text-right\');\r\n                        let ampelDiv = td.children(\'.ampelDiv\');\r\n                        ampelDiv.children(\'.ampelSpinner\').hide();\r\n                        if (clientRegAsm.RegAsmPossible === false || updateableClient.Status !== ClientStatus.Ready) {\r\n\r\n                            ampelDiv.children(\'.css-ampel-quer\').removeClass(\'ampelgelb\');\r\n                            ampelDiv.children(\'.css-ampel-quer\').removeClass(\'ampelgruen\');\r\n                            ampelDiv.children(\'.css-ampel-quer\').addClass(\'ampelrot\');\r\n\r\n                            td.children(\'.update\').attr(\'disabled\', \'disabled\');\r\n                            td.children(\'.logOffUpdate\').attr(\'disabled\', \'disabled\');\r\n                            toggleUpdateAllAndUpdateWithLogOffButtons();\r\n                        } else if (serverUpdateReady === false) {\r\n                            ampelDiv.children(\'.css-ampel-quer\').removeClass(\'ampelrot\');\r\n                            ampelDiv.children(\'.css-ampel-quer\').removeClass(\'ampelgruen\');\r\n                            ampelDiv.children(\'.css-ampel-quer\').addClass(\'ampelgelb\');\r\n                            td.children(\'.update\').attr(\'disabled\', false);\r\n                            td.children(\'.logOffUpdate\').attr(\'disabled\', false);\r\n                            toggleUpdateAllAndUpdateWithLogOffButtons();\r\n                        }\r\n                        else if (updateableClient.Status === ClientStatus.Ready && clientRegAsm.RegAsmPossible && updateableClient.DriveHasEnoughFreeSpace === true && updateableClient.MachineWasRebootedRecently === true) {\r\n                            ampelDiv.children(\'.css-ampel-quer\').removeClass(\'ampelgelb\');\r\n                            ampelDiv.children(\'.css-ampel-quer\').removeClass(\'ampelrot\');\r\n                            ampelDiv.children(\'.css-ampel-quer\').addClass(\'ampelgruen\');\r\n                            td.children(\'.update\').attr(\'disabled\', false);\r\n                            td.children(\'.logOffUpdate\').attr(\'disabled\', false);\r\n                            toggleUpdateAllAndUpdateWithLogOffButtons();\r\n                        }\r\n                    } catch (e) {\r\n\r\n                    } \r\n\r\n                    \r\n                });\r\n            }\r\n\r\n            function toggleUpdateAllAndUpdateWithLogOffButtons() {\r\n                if (clientsRegAsmList.every(x => x.RegAsmPossible === false)) {\r\n                    $(\'#updateAll\').attr(\'disabled\', true);\r\n                    $(\'#updateAllWithLogOff\').attr(\'disabled\', true);\r\n                } else {\r\n                    $(\'#updateAll\').attr(\'disabled\', false);\r\n                    $(\'#updateAllWithLogOff\').attr(\'disabled\', false);\r\n                }\r\n            }\r\n\r\n\t\t\tfunction renderStatusColumn(data,type) {\r\n\t\t\t\tif (type === \'sort\' || type === \'type\') return data;\r\n\t\t\t\treturn window.getClientStatusImage(data);\r\n\t\t\t}\r\n\r\n            function checkHubAndRefreshInstallableClientsStatus() {\r\n\t\t\t\tif ($.connection.hub.state === $.signalR.connectionState.connected) {\r\n\t\t\t\t\t$.post(window.refreshInstallableClientsStatusAction,{ products: products });\r\n\t\t\t\t} else {\r\n\t\t\t\t\tsetTimeout(function () { checkHubAndRefreshInstallableClientsStatus(); },1000);\r\n\t\t\t\t}\r\n\t\t\t}\r\n\r\n            $installableClientsTable.on(\"draw.dt\", function () {\r\n\t\t\t\t\t$installableClientsTable.find(\".details\").click(function () {\r\n\t\t\t\t\t\tvar data = installableClientsTable.row($(this).parents(\"tr\")).data();\r\n\t\t\t\t\t\tvar detailsUrls = window.clientDetailsAction + \"/\" + data.MachineName;\r\n\t\t\t\t\t\twindow.location.href = detailsUrls;\r\n\t\t\t\t\t});\r\n\t\t\t\t\t$installableClientsTable.find(\".install\").click(function (e) {\r\n\t\t\t\t\t\tlet isDisabled = $(e.target).hasClass(\'disabled\');\r\n\t\t\t\t\t\tif (!isDisabled) {\r\n\t\t\t\t\t\t\tvar data = installableClientsTable.row($(this).parents(\"tr\")).data();\r\n\t\t\t\t\t\t\t$.post(window.updateClientAction ,{ machineName: data.MachineName, fileId: \'");

            
            #line 389 "..\..\Views\Files\Details.cshtml"
                                                                                                                        Write(Model.Id);

            
            #line default
            #line hidden
WriteLiteral("\' })\r\n\t\t\t\t\t\t\t\t.done(function(response) {\r\n\t\t\t\t\t\t\t\t\tif (response.Success === false)\r\n\t\t\t\t\t\t\t\t\t\tBootstrapDialog.alert(response.ErrorMessage, function() { window.location.href = window.filesIndexAction });\r\n\t\t\t\t\t\t\t\t});\r\n\t\t\t\t\t\t}\r\n\t\t\t\t\t});\r\n\t\t\t\t\t$installableClientsTable.find(\".logOffInstall\").click(function (e) {\r\n\t\t\t\t\t\tlet isDisabled = $(e.target).hasClass(\'disabled\');\r\n\t\t\t\t\t\tif (!isDisabled) {\r\n\t\t\t\t\t\t\tvar data = installableClientsTable.row($(this).parents(\"tr\")).data();\r\n\t\t\t\t\t\t\tlogOffUsersConfirmation(data.MachineName, \"");

            
            #line 398 "..\..\Views\Files\Details.cshtml"
                                                                  Write(Model.Id);

            
            #line default
            #line hidden
WriteLiteral("\");\r\n\t\t\t\t\t\t}\r\n\t\t\t\t\t});\r\n\t\t\t\t});\r\n\r\n\t\t\t$updateableClientsTable.on(\"draw.dt\", function () {\r\n\t\t\t\t\t$updateableClientsTable.find(\".details\").click(function () {\r\n\t\t\t\t\t\tvar data = updateableClientsTable.row($(this).parents(\"tr\")).data();\r\n\t\t\t\t\t\tvar detailsUrls = window.clientDetailsAction + \"/\" + data.MachineName;\r\n\t\t\t\t\t\twindow.location.href = detailsUrls;\r\n\t\t\t\t\t});\r\n\t\t\t\t\t$updateableClientsTable.find(\".update\").click(function(e) {\r\n\t\t\t\t\t\tlet isDisabled = $(e.target).hasClass(\'disabled\');\r\n\t\t\t\t\t\tif (!isDisabled) {\r\n\t\t\t\t\t\t\tvar data = updateableClientsTable.row($(this).parents(\"tr\")).data();\r\n\t\t\t\t\t\t\t$.post(window.updateClientAction, { machineName: data.MachineName, fileId: \'");

            
            #line 413 "..\..\Views\Files\Details.cshtml"
                                                                                                                         Write(Model.Id);

            
            #line default
            #line hidden
WriteLiteral("\' })\r\n\t\t\t\t\t\t\t\t.done(function(response) {\r\n\t\t\t\t\t\t\t\t\tif (response.Success === false) BootstrapDialog.alert(response.ErrorMessage,function(){window.location.href = window.filesIndexAction});\r\n\t\t\t\t\t\t\t\t});\r\n\t\t\t\t\t\t}\r\n\t\t\t\t\t});\r\n\t\t\t\t\t$updateableClientsTable.find(\".logOffUpdate\").click(function(e) {\r\n\t\t\t\t\t\tlet isDisabled = $(e.target).hasClass(\'disabled\');\r\n\t\t\t\t\t\tif (!isDisabled) {\r\n\t\t\t\t\t\t\tvar data = updateableClientsTable.row($(this).parents(\"tr\")).data();\r\n\t\t\t\t\t\t\tlogOffUsersConfirmation(data.MachineName,\"");

            
            #line 422 "..\..\Views\Files\Details.cshtml"
                                                                   Write(Model.Id);

            
            #line default
            #line hidden
WriteLiteral("\");\r\n\t\t\t\t\t\t}\r\n\t\t\t\t\t});\r\n                    $updateableClientsTable.find(\".info\").click(function(e, data) {\r\n                        let parentTd = $(e.target).parents(\'td.text-right\');\r\n                        let machineName = parentTd.siblings()[1].textContent;\r\n                    });\r\n                    drawAmpels();\r\n            });\r\n\r\n\t\t\t$updateAllBtn.click(function() {\r\n\t\t\t\t$.post(window.updateAllClientsAction,{ fileId: \"");

            
            #line 435 "..\..\Views\Files\Details.cshtml"
                                                        Write(Model.Id);

            
            #line default
            #line hidden
WriteLiteral("\", products: products })\r\n\t\t\t\t\t.done(function(response) {\r\n\t\t\t\t\t\tif (response.Success === false) BootstrapDialog.alert(response.ErrorMessage,function(){window.location.href = window.filesIndexAction});\r\n\t\t\t\t\t});\r\n\t\t\t});\r\n\r\n            $updateAllWithLogOffBtn.click(function () {\r\n\t\t\t\tclientSelectionInitializer.initModal();\r\n\t\t\t\t$(\'#clientSelectionModal\').modal();\r\n\t\t\t});\r\n\r\n            $(\"#editForm\").submit(function(event) {\r\n\t\t\t\tevent.preventDefault();\r\n\t\t\t\tvar formSerialized = $(\"#editForm\").serialize();\r\n\t\t\t\t$.post(window.saveFileAction, formSerialized)\r\n\t\t\t\t\t.always(function(xhr, status, obj) {\r\n\t\t\t\t\t\tBootstrapDialog.alert(obj.statusText);\r\n\t\t\t\t\t});\r\n\t\t\t});\r\n\r\n\t\t\t$(document).on(\"clientStatusChanged\", function (e) {\r\n\t\t\t\tif (updateableClientsTableInitComplete) updateUpdateableClientsStatus(e);\r\n                if (installableClientsTableInitComplete) updateInstallableClientsStatus(e);\r\n                if (installableClientsTableInitComplete && (e.status == ClientStatus.InstallationCompleted || e.status == ClientStatus.Ready)) {\r\n                    $(\"#updateableClientsTable\").DataTable().ajax.reload();\r\n                    $(\"#installableClientsTable\").DataTable().ajax.reload();\r\n                }\r\n            });\r\n\r\n            function updateUpdateableClientsStatus(client) {\r\n\t\t\t\tfor (var i = 0; i < updateableClients.length; i++) {\r\n\t\t\t\t\tif (updateableClients[i].MachineName === client.machineName) {\r\n\t\t\t\t\t\tupdateableClients[i].Status = client.status;\r\n\t\t\t\t\t\tupdateableClientsTable.clear();\r\n\t\t\t\t\t\tupdateableClientsTable.rows.add(updateableClients).draw();\r\n\t\t\t\t\t\thandleClientsStatus();\r\n\t\t\t\t\t\treturn;\r\n\t\t\t\t\t}\r\n\t\t\t\t}\r\n\t\t\t}\r\n\r\n\t\t\tfunction updateInstallableClientsStatus(client) {\r\n\t\t\t\tfor (var i = 0; i < installableClients.length; i++) {\r\n\t\t\t\t\tif (installableClients[i].MachineName === client.machineName) {\r\n\t\t\t\t\t\tinstallableClients[i].Status = client.status;\r\n\t\t\t\t\t\tinstallableClientsTable.clear();\r\n\t\t\t\t\t\tinstallableClientsTable.rows.add(installableClients).draw();\r\n\t\t\t\t\t\treturn;\r\n\t\t\t\t\t}\r\n\t\t\t\t}\r\n\t\t\t}\r\n\r\n\t\t\tfunction handleClientsStatus() {\r\n\t\t\t\tvar onlineClients = 0;\r\n\t\t\t\tfor (var i = 0; i < updateableClients.length; i++) {\r\n\t\t\t\t\tif (updateableClients[i].Status === window.ClientStatus.Ready) onlineClients++;\r\n\t\t\t\t\tif (onlineClients === 2) break;\r\n\t\t\t\t}\r\n\t\t\t\tif (onlineClients < 1) {\r\n\t\t\t\t\t$updateAllBtn.parent().hide();\r\n\t\t\t\t\t$updateAllWithLogOffBtn.parent().hide();\r\n\t\t\t\t} else {\r\n\t\t\t\t\t$updateAllBtn.parent().show();\r\n\t\t\t\t\t$updateAllWithLogOffBtn.parent().show();\r\n\t\t\t\t}\r\n\t\t\t}\r\n\t\t});\r\n</script>\r\n");

            
            #line 625 "..\..\Views\Files\Details.cshtml"
});

            
            #line default
            #line hidden
        }
    }
}
#pragma warning restore 1591
