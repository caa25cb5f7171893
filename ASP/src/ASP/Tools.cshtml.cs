/*
 * Renders a tools page as a Razor MVC view. Execute sets the title, writes the static markup for a
 * set of panels and registers a "scripts" section. The panels cover a service discovery tree,
 * ping, hostname and IP lookups, database backups, hiding existing jobs through a chosen external
 * URL, two server toggles and two collapsed tables. The server side only splices route URLs into
 * that markup through Url.Action and Href, and every panel gets its data later from AJAX calls
 * made in the browser. The section's inline script runs on document ready, binds a Knockout
 * ToolsViewModel to #toolsView and wires each panel's buttons to its endpoint, sharing state
 * through closure variables such as searchRequest and the two selectize instances. Several
 * endpoints are read from window properties that this page does not set itself.
 */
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
    
    #line 1 "..\..\Views\Syrato\Tools.cshtml"
    using SYRATO.SELLEZO.SharedContracts_;
    
    #line default
    #line hidden
    
    #line 2 "..\..\Views\Syrato\Tools.cshtml"
    
    #line default
    #line hidden

    /// <summary>
    /// Razor page for the tools view. It is untyped (dynamic model) and all data comes from AJAX
    /// calls made by the scripts.
    /// </summary>
    public class _Page_Views_Syrato_Tools_cshtml : System.Web.Mvc.WebViewPage<dynamic> {

        /// <summary>
        /// Does nothing of its own. The view engine fills in ViewData, Url, Html and the output
        /// writer on the WebViewPage base before it calls Execute, so none of them can be used
        /// here.
        /// </summary>
        public _Page_Views_Syrato_Tools_cshtml() {
        }

/// <summary>
/// Gives the page the application object as its concrete global_asax type. It reads Context on
/// every access, so it only has a meaning while a request is being handled, not after the response
/// has finished.
/// </summary>
protected global::ASP.global_asax ApplicationInstance
{
	get
	{
		// The cast holds only while the application's HttpApplication is the global_asax type.
		return ((global::ASP.global_asax)(this.Context.ApplicationInstance));
	}
}

        /// <summary>
        /// Writes the page in document order: the title, the markup with route URLs spliced in at
        /// each Write, the view model script tag, and then the scripts section registration. Write
        /// HTML-encodes its argument, while WriteLiteral emits its text unchanged. So the URLs pass
        /// through encoding, but the static markup and inline script are written exactly as they
        /// stand. The section lambda does not run here; it runs later, when the layout renders the
        /// section, after this body has been produced.
        /// </summary>
        public override void Execute() {

#line 6 "..\..\Views\Syrato\Tools.cshtml"
// The title set here is used both for the page heading below and by the layout through ViewBag.
ViewBag.Title = "Werkzeuge";

#line default
#line hidden
// Opens #toolsView, the element the inline script later passes to ko.applyBindings, so a data-bind
// attribute is only bound when it sits inside this div. Each panel follows one pattern: a
// clickable heading with a chevron icon, followed by a panel-body. Panels whose heading carries
// panel-collapsed also start with a hidden body and a chevron-down icon. The literal stops right
// after the wrench icon, so the encoded title lands between that icon and the two system info
// buttons.
WriteLiteral("\r\n\r\n<div id=\"toolsView\">\r\n    <div class=\"row\">\r\n        <div class=\"col-xs-12\">\r\n            <h2 class=\"site-title\">\r\n                <span class=\"mdi mdi-wrench marginRight5\" aria-hidden=\"true\"></span>\r\n");

            // Only the indentation in front of the title. It keeps the rendered HTML laid out as
            // in the template and has no effect on what the page shows.
            WriteLiteral("                ");
            
            #line 21 "..\..\Views\Syrato\Tools.cshtml"
      // The title is written HTML-encoded into the heading. It is set once at the top of Execute,
      // and the layout can read it too.
      Write(ViewBag.Title);

#line default
#line hidden
            // Url.Action builds the path from the routing table for the current request, so the
            // link follows the application's virtual directory. If no route matches, it returns
            // null and Write outputs nothing, leaving the href empty. The literal above ends
            // inside the opening quote of the href attribute, and the next literal closes it.
            WriteLiteral("\r\n                <a class=\"btn btn-default pull-right marginRight5\" href=\"");
            
            #line 22 "..\..\Views\Syrato\Tools.cshtml"
                                                              // The system info opens in a new tab. The send
                                                              // button next to it posts to SendSystemInfo from the
                                                              // script section.
                                                              Write(Url.Action("GetSystemInfo", "Clients"));

#line default
#line hidden
            // Holds the markup from the system info buttons down to the middle of the ping button.
            // The search time input has min and value 10 and is labelled in seconds; the script
            // sends its parsed value as waitTime. #searchWait and #treeViewComponent both start
            // hidden, and the script swaps them while a search runs. The SortType option values 0,
            // 1 and 2 are sent unchanged as sortBy. The literal ends inside the single-quoted
            // JavaScript string of the ping button's click binding, which calls sendPing with
            // $root and the URL written next.
            WriteLiteral("\" target=\"_blank\"><span class=\"fa fa-info marginRight5\"></span>Systeminfo</a>\r\n" +
"                <a id=\"transmitSystemInfoButton\" class=\"btn btn-default pull-right marginRight5\"><span class=\"mdi mdi-signal-variant marginRight5\"></span>Systeminfo senden</a>\r\n" +
"            </h2>\r\n" +
"        </div>\r\n" +
"    </div>\r\n" +
"    <div class=\"row\">\r\n" +
"        <div class=\"col-md-6\">\r\n" +
"            <div class=\"panel panel-syrato\">\r\n" +
"                <div class=\"panel-heading clickable\">\r\n" +
"                    <h3 class=\"panel-title\">\r\n" +
"                        <span class=\"mdi mdi-access-point-network mdi-20px marginRight5\" aria-hidden=\"true\"></span>\r\n" +
"                        Dienste auflisten\r\n" +
"                        <i class=\"glyphicon glyphicon-chevron-up pull-right\" aria-hidden=\"true\"></i>\r\n" +
"                    </h3>\r\n" +
"                </div>\r\n" +
"                <div class=\"panel-body\">\r\n" +
"                    <div id=\"treeParams\" class=\"row\" style=\"margin-bottom: 20px;\">\r\n" +
"                        <div class=\"col-xs-12\">\r\n" +
"                            <div class=\"form-inline\">\r\n" +
"                                <div class=\"form-group\">\r\n" +
"                                    <label for=\"searchTime\">Suchdauer</label>\r\n" +
"                                    <div class=\"input-group\">\r\n" +
"                                        <input class=\"form-control\" type=\"number\" id=\"searchTime\" name=\"SearchTime\" min=\"10\" value=\"10\" />\r\n" +
"                                        <div class=\"input-group-addon\">Sekunden</div>\r\n" +
"                                    </div>\r\n" +
"                                </div>\r\n" +
"                                <button type=\"button\" class=\"btn btn-primary\" id=\"StartSearch\">Suche starten</button>\r\n" +
"                            </div>\r\n" +
"                        </div>\r\n" +
"                    </div>\r\n" +
"                    <div id=\"searchWait\" style=\"display: none;\">\r\n" +
"                        <div id=\"treeViewLoading\" class=\"loading5dots loading5dots-container\">\r\n" +
"                            <div></div>\r\n" +
"                            <div></div>\r\n" +
"                            <div></div>\r\n" +
"                            <div></div>\r\n" +
"                            <div></div>\r\n" +
"                            <span class=\"sr-only\">Lädt...</span>\r\n" +
"                        </div>\r\n" +
"                    </div>\r\n" +
"                    <div id=\"treeViewComponent\" style=\"display: none;\">\r\n" +
"                        <div class=\"row\" style=\"margin-bottom: 20px;\">\r\n" +
"                            <div class=\"col-xs-12\">\r\n" +
"                                <div class=\"form-inline\">\r\n" +
"                                    <div class=\"form-group\">\r\n" +
"                                        <label for=\"SortType\">Gruppierung</label>\r\n" +
"                                        <select name=\"SortType\" id=\"SortType\" class=\"form-control\" style=\"margin-right: 5px\">\r\n" +
"                                            <option value=\"0\">Host</option>\r\n" +
"                                            <option value=\"1\">Contract</option>\r\n" +
"                                            <option value=\"2\">Scope</option>\r\n" +
"                                        </select>\r\n" +
"                                        <label for=\"input-search\">Suche</label>\r\n" +
"                                        <div class=\"input-group\">\r\n" +
"                                            <input class=\"form-control\" type=\"search\" id=\"input-search\">\r\n" +
"                                        </div>\r\n" +
"                                    </div>\r\n" +
"                                    <button type=\"button\" class=\"btn btn-primary\" id=\"StartTreeSearch\">Suche starten</button>\r\n" +
"                                </div>\r\n" +
"                            </div>\r\n" +
"                        </div>\r\n" +
"                        <div class=\"row\">\r\n" +
"                            <div class=\"col-xs-12\">\r\n" +
"                                <div id=\"treeViewServices\" style=\"max-height: 280px; overflow-y: scroll;\"></div>\r\n" +
"                            </div>\r\n" +
"                        </div>\r\n" +
"                    </div>\r\n" +
"                </div>\r\n" +
"            </div>\r\n" +
"        </div>\r\n" +
"        <div class=\"col-md-6\">\r\n" +
"            <div class=\"panel panel-syrato\">\r\n" +
"                <div class=\"panel-heading clickable\">\r\n" +
"                    <h3 class=\"panel-title\">\r\n" +
"                        <span class=\"mdi mdi-signal-variant mdi-20px marginRight5\" aria-hidden=\"true\"></span>\r\n" +
"                        Ping\r\n" +
"                        <i class=\"glyphicon glyphicon-chevron-up pull-right\" aria-hidden=\"true\"></i>\r\n" +
"                    </h3>\r\n" +
"                </div>\r\n" +
"                <div class=\"panel-body\">\r\n" +
"                    <div class=\"row\">\r\n" +
"                        <div class=\"col-xs-12\">\r\n" +
"                            <div class=\"form-inline\">\r\n" +
"                                <div class=\"form-group\" style=\"margin-bottom: 20px;\">\r\n" +
"                                    <label for=\"pingTarget\">Pingziel</label>\r\n" +
"                                    <div class=\"input-group\">\r\n" +
"                                        <input type=\"text\" class=\"form-control\" id=\"pingTarget\" name=\"pingTarget\" data-bind=\"value: pingTarget\">\r\n" +
"                                    </div>\r\n" +
"                                </div>\r\n" +
"\r\n" +
"                                <button type=\"button\" class=\"btn btn-primary\" id=\"ping\" style=\"margin-bottom: 20px;\" data-bind=\"click: function() {sendPing($root,'");

            
            #line 108 "..\..\Views\Syrato\Tools.cshtml"
                                                                                           // The Ping URL is written inside a single-quoted
                                                                                           // JavaScript string in a data-bind attribute. The
                                                                                           // route it produces must therefore contain no quote
                                                                                           // characters.
                                                                                           Write(Url.Action("Ping", "SYRATO"));

#line default
#line hidden
            // Closes the sendPing string and binding, and ties the ping button's enabled state to
            // isPingButtonEnabled on the view model. #pingHeader and #pingResponse show the
            // model's text values, so they change only through the model. #roleUsersPanel starts
            // hidden, and the inline script never shows it. Both backup controls start disabled,
            // and the #databasesBackupRunning dots only animate once the script adds
            // loading5dots-container. The #server select becomes an editable selectize. The two
            // status labels start empty until their status posts return.
            WriteLiteral("\')}, enable: isPingButtonEnabled\">Ping senden</button>\r\n" +
"                            </div>\r\n" +
"                            <div>\r\n" +
"                                <p id=\"pingHeader\" data-bind=\"text: pingHeaderText\"></p>\r\n" +
"                                <ul id=\"pingResponse\" style=\"list-style-type: none\" data-bind=\"text: pingResponseText\"></ul>\r\n" +
"                            </div>\r\n" +
"                        </div>\r\n" +
"                    </div>\r\n" +
"                </div>\r\n" +
"            </div>\r\n" +
"            <div class=\"panel panel-syrato\" id=\"roleUsersPanel\" style=\"display: none;\">\r\n" +
"                <div class=\"panel-heading clickable panel-collapsed\">\r\n" +
"                    <h3 class=\"panel-title\">\r\n" +
"                        <span class=\"mdi mdi-account-multiple mdi-20px marginRight5\" aria-hidden=\"true\"></span>\r\n" +
"                        Mitglieder\r\n" +
"                        <i class=\"glyphicon glyphicon-chevron-down pull-right\" aria-hidden=\"true\"></i>\r\n" +
"                    </h3>\r\n" +
"                </div>\r\n" +
"                <div class=\"panel-body\" style=\"display: none;\">\r\n" +
"                    <div class=\"row\">\r\n" +
"                        <div class=\"col-xs-12\">\r\n" +
"                            <div class=\"table-responsive\">\r\n" +
"                                <table id=\"roleUsersTable\" class=\"table vertical-middle\" style=\"width: 100%;\"></table>\r\n" +
"                            </div>\r\n" +
"                        </div>\r\n" +
"                    </div>\r\n" +
"                </div>\r\n" +
"            </div>\r\n" +
"        </div>\r\n" +
"    </div>\r\n" +
"    <div class=\"row\">\r\n" +
"        <div class=\"col-md-6\">\r\n" +
"            <div class=\"panel panel-syrato\">\r\n" +
"                <div class=\"panel-heading clickable\">\r\n" +
"                    <h3 class=\"panel-title\">\r\n" +
"                        <span class=\"mdi mdi-wrench mdi-20px marginRight5\" aria-hidden=\"true\"></span>\r\n" +
"                        Hostname aus IP-Adresse ermitteln\r\n" +
"                        <i class=\"glyphicon glyphicon-chevron-up pull-right\" aria-hidden=\"true\"></i>\r\n" +
"                    </h3>\r\n" +
"                </div>\r\n" +
"                <div class=\"panel-body\">\r\n" +
"                    <div class=\"row\">\r\n" +
"                        <div class=\"col-xs-12\">\r\n" +
"                            <div class=\"form-inline\" style=\"margin-bottom: 20px;\">\r\n" +
"                                <div class=\"form-group\">\r\n" +
"                                    <label for=\"inputIpAddress\">IP-Adresse</label>\r\n" +
"                                    <input type=\"text\" class=\"form-control\" id=\"inputIpAddress\" name=\"inputIpAddress\">\r\n" +
"                                </div>\r\n" +
"                                <button type=\"button\" class=\"btn btn-primary\" id=\"convertIpAddress\">Hostname ermitteln</button>\r\n" +
"                            </div>\r\n" +
"                            <div class=\"form-inline\" style=\"margin-bottom: 20px;\">\r\n" +
"\r\n" +
"                                <div class=\"form-group\">\r\n" +
"                                    <label for=\"outputHostName\">Hostname :</label>\r\n" +
"                                    <div id=\"hostnameWait\" style=\"display: none;\">\r\n" +
"                                        <div class=\"loading5dots loading5dots-container\">\r\n" +
"                                            <div></div>\r\n" +
"                                            <div></div>\r\n" +
"                                            <div></div>\r\n" +
"                                            <div></div>\r\n" +
"                                            <div></div>\r\n" +
"                                            <span class=\"sr-only\">Lädt...</span>\r\n" +
"                                        </div>\r\n" +
"                                    </div>\r\n" +
"                                    <p id=\"outputHostName\"></p>\r\n" +
"                                </div>\r\n" +
"                            </div>\r\n" +
"                        </div>\r\n" +
"                    </div>\r\n" +
"                </div>\r\n" +
"            </div>\r\n" +
"        </div>\r\n" +
"        <div class=\"col-md-6\">\r\n" +
"            <div class=\"panel panel-syrato\">\r\n" +
"                <div class=\"panel-heading clickable\">\r\n" +
"                    <h3 class=\"panel-title\">\r\n" +
"                        <span class=\"mdi mdi-wrench mdi-20px marginRight5\" aria-hidden=\"true\"></span>\r\n" +
"                        IP-Adressen aus Hostname ermitteln\r\n" +
"                        <i class=\"glyphicon glyphicon-chevron-up pull-right\" aria-hidden=\"true\"></i>\r\n" +
"                    </h3>\r\n" +
"                </div>\r\n" +
"                <div class=\"panel-body\">\r\n" +
"                    <div class=\"row\">\r\n" +
"                        <div class=\"col-xs-12\">\r\n" +
"                            <div class=\"form-inline\" style=\"margin-bottom: 20px;\">\r\n" +
"                                <div class=\"form-group\">\r\n" +
"                                    <label for=\"inputHostname\">Hostname</label>\r\n" +
"                                    <input type=\"text\" class=\"form-control\" id=\"inputHostname\" name=\"inputHostname\">\r\n" +
"                                </div>\r\n" +
"                                <button type=\"button\" class=\"btn btn-primary\" id=\"convertHostname\">IP-Adresse ermitteln</button>\r\n" +
"                            </div>\r\n" +
"                            <div style=\"margin-bottom: 20px;\">\r\n" +
"                                <div class=\"form-group\">\r\n" +
"                                    <label for=\"outputIpAddress\">IP-Adressen :</label>\r\n" +
"                                    <ul id=\"outputIpAddress\" style=\"list-style-type: none\"></ul>\r\n" +
"                                </div>\r\n" +
"                            </div>\r\n" +
"\r\n" +
"                        </div>\r\n" +
"                    </div>\r\n" +
"                </div>\r\n" +
"            </div>\r\n" +
"        </div>\r\n" +
"    </div>\r\n" +
"    <div class=\"row\">\r\n" +
"        <div class=\"col-md-6\">\r\n" +
"            <div class=\"panel panel-syrato\">\r\n" +
"                <div class=\"panel-heading clickable\">\r\n" +
"                    <h3 class=\"panel-title\">\r\n" +
"                        <span class=\"mdi mdi-database mdi-20px marginRight5\" aria-hidden=\"true\"></span>\r\n" +
"                        Datenbank-Backups durchführen\r\n" +
"                        <i class=\"glyphicon glyphicon-chevron-up pull-right\" aria-hidden=\"true\"></i>\r\n" +
"                    </h3>\r\n" +
"                </div>\r\n" +
"                <div class=\"panel-body\">\r\n" +
"                    <div class=\"row\">\r\n" +
"                        <div class=\"col-xs-12\">\r\n" +
"                            <form id=\"databasesBackup\" class=\"form-inline marginBottom20\">\r\n" +
"                                <div id=\"databaseFormGroup\" class=\"form-group\">\r\n" +
"                                    <label for=\"databases\">Datenbanken</label>\r\n" +
"                                    <select id=\"databases\" class=\"form-control\" name=\"databases\" disabled=\"disabled\"></select>\r\n" +
"                                </div>\r\n" +
"                                <button id=\"startDatabaseBackup\" type=\"button\" class=\"btn btn-primary\" disabled=\"disabled\">Backup(s) erstellen</button>\r\n" +
"                            </form>\r\n" +
"                            <div style=\"overflow-x: hidden\">\r\n" +
"                                <div id=\"databasesBackupRunning\" class=\"loading5dots\">\r\n" +
"                                    <div></div>\r\n" +
"                                    <div></div>\r\n" +
"                                    <div></div>\r\n" +
"                                    <div></div>\r\n" +
"                                    <div></div>\r\n" +
"                                    <span class=\"sr-only\">Lädt...</span>\r\n" +
"                                </div>\r\n" +
"                            </div>\r\n" +
"                            <div class=\"form-group\">\r\n" +
"                                <label for=\"outputDatabaseBackup\">Backup-Log: </label>\r\n" +
"                                <ul id=\"outputDatabaseBackup\"></ul>\r\n" +
"                            </div>\r\n" +
"                        </div>\r\n" +
"                    </div>\r\n" +
"                </div>\r\n" +
"            </div>\r\n" +
"        </div>\r\n" +
"        <div class=\"col-md-6\">\r\n" +
"            <div class=\"panel panel-syrato\">\r\n" +
"                <div class=\"panel-heading clickable\">\r\n" +
"                    <h3 class=\"panel-title\">\r\n" +
"                        <span class=\"mdi mdi-database mdi-20px marginRight5\" aria-hidden=\"true\"></span>\r\n" +
"                        Bestehende Aufträge in RMA verbergen\r\n" +
"                        <i class=\"glyphicon glyphicon-chevron-up pull-right\" aria-hidden=\"true\"></i>\r\n" +
"                    </h3>\r\n" +
"                </div>\r\n" +
"                <div class=\"panel-body\">\r\n" +
"                    <div class=\"row\">\r\n" +
"                        <div class=\"col-xs-12\">\r\n" +
"                            <label for=\"server\">Wählen Sie eine AMG-ETI URL, oder geben Sie sie ein</label>\r\n" +
"                            <select id=\"server\" class=\"form-control\" name=\"server\"></select>\r\n" +
"                        </div>\r\n" +
"                        <div class=\"col-xs-12\">\r\n" +
"                            <button id=\"FillBlacklistButton\" type=\"button\" class=\"btn btn-primary\">Aufträge verbergen</button>\r\n" +
"                            <label id=\"BlacklistLabel\" for=\"FillBlacklistButton\" style=\"color: red;\"></label>\r\n" +
"                        </div>\r\n" +
"                    </div>\r\n" +
"                </div>\r\n" +
"            </div>\r\n" +
"        </div>\r\n" +
"    </div>\r\n" +
"    <div class=\"row\">\r\n" +
"        <div class=\"col-md-6\">\r\n" +
"            <div class=\"panel panel-syrato\">\r\n" +
"                <div class=\"panel-heading clickable\">\r\n" +
"                    <h3 class=\"panel-title\">\r\n" +
"                        <span class=\"mdi mdi-database mdi-20px marginRight5\" aria-hidden=\"true\"></span>\r\n" +
"                        Firewallregeln für Serverumzug\r\n" +
"                        <i class=\"glyphicon glyphicon-chevron-up pull-right\" aria-hidden=\"true\"></i>\r\n" +
"                    </h3>\r\n" +
"                </div>\r\n" +
"                <div class=\"panel-body\">\r\n" +
"                    <div class=\"row\">\r\n" +
"                        <div class=\"col-xs-12\">\r\n" +
"                            <button id=\"serverMigrationFirwallRulesToggleButton\" type=\"button\" class=\"btn btn-primary\">Firewallregeln umschalten</button>\r\n" +
"                            <br /><br />\r\n" +
"                            <label>Status: </label>\r\n" +
"                            <label id=\"firewallRulesCurrentState\"></label>\r\n" +
"                        </div>\r\n" +
"                    </div>\r\n" +
"                </div>\r\n" +
"                <div id=\"firewallrulesToggleWait\" style=\"display: none;\">\r\n" +
"                    <div class=\"loading5dots loading5dots-container\">\r\n" +
"                        <div></div>\r\n" +
"                        <div></div>\r\n" +
"                        <div></div>\r\n" +
"                        <div></div>\r\n" +
"                        <div></div>\r\n" +
"                        <span class=\"sr-only\">Lädt...</span>\r\n" +
"                    </div>\r\n" +
"                </div>\r\n" +
"            </div>\r\n" +
"        </div>\r\n" +
"        <div class=\"col-md-6\">\r\n" +
"            <div class=\"panel panel-syrato\">\r\n" +
"                <div class=\"panel-heading clickable\">\r\n" +
"                    <h3 class=\"panel-title\">\r\n" +
"                        <span class=\"mdi mdi-laptop-windows mdi-20px marginRight5\" aria-hidden=\"true\"></span>\r\n" +
"                        Einzelplatz-Modus\r\n" +
"                        <i class=\"glyphicon glyphicon-chevron-up pull-right\" aria-hidden=\"true\"></i>\r\n" +
"                    </h3>\r\n" +
"                </div>\r\n" +
"                <div class=\"panel-body\">\r\n" +
"                    <div class=\"row\">\r\n" +
"                        <div class=\"col-xs-12\">\r\n" +
"                            <button id=\"singleWorkstationModeToggleButton\" type=\"button\" class=\"btn btn-primary\">Einzelplatz-Modus umschalten</button>\r\n" +
"                            <br /><br />\r\n" +
"                            <label>Status: </label>\r\n" +
"                            <label id=\"singleWorkstationModeCurrentState\"></label>\r\n" +
"                            <label id=\"singleWorkstationModeWaitText\" style=\"display: none\">Bitte Warten, Server Service wird neugestartet.</label>\r\n" +
"                        </div>\r\n" +
"                    </div>\r\n" +
"                </div>\r\n" +
"                <div id=\"singleWorkstationModeToggleWait\" style=\"display: none;\">\r\n" +
"                    <div class=\"loading5dots loading5dots-container\">\r\n" +
"                        <div></div>\r\n" +
"                        <div></div>\r\n" +
"                        <div></div>\r\n" +
"                        <div></div>\r\n" +
"                        <div></div>\r\n" +
"                        <span class=\"sr-only\">Lädt...</span>\r\n" +
"                    </div>\r\n" +
"                </div>\r\n" +
"            </div>\r\n" +
"        </div>\r\n" +
"    </div>\r\n" +
"    <div class=\"row\">\r\n" +
"        <div class=\"col-xs-12\">\r\n" +
"            <div class=\"panel panel-syrato\">\r\n" +
"                <div class=\"panel-heading clickable panel-collapsed\">\r\n" +
"                    <h3 class=\"panel-title\">\r\n" +
"                        <span class=\"mdi mdi-desktop-tower mdi-20px marginRight5\" aria-hidden=\"true\"></span>\r\n" +
"                        AppLog-Clients\r\n" +
"                        <i class=\"glyphicon glyphicon-chevron-down pull-right\" aria-hidden=\"true\"></i>\r\n" +
"                    </h3>\r\n" +
"                </div>\r\n" +
"                <div class=\"panel-body\" style=\"display: none;\">\r\n" +
"                    <div class=\"row\">\r\n" +
"                        <div class=\"col-xs-12\">\r\n" +
"                            <div class=\"table-responsive\">\r\n" +
"                                <table id=\"appLogTable\" class=\"table vertical-middle\" style=\"width: 100%\"></table>\r\n" +
"                            </div>\r\n" +
"                        </div>\r\n" +
"                    </div>\r\n" +
"                </div>\r\n" +
"            </div>\r\n" +
"        </div>\r\n" +
"    </div>\r\n" +
"    <div class=\"row\">\r\n" +
"        <div class=\"col-xs-12\">\r\n" +
"            <div class=\"panel panel-syrato\">\r\n" +
"                <div class=\"panel-heading clickable panel-collapsed\">\r\n" +
"                    <h3 class=\"panel-title\">\r\n" +
"                        <span class=\"mdi mdi-key mdi-20px marginRight5\" aria-hidden=\"true\"></span>\r\n" +
"                        Verwendete Lizenzen\r\n" +
"                        <i class=\"glyphicon glyphicon-chevron-down pull-right\" aria-hidden=\"true\"></i>\r\n" +
"                    </h3>\r\n" +
"                </div>\r\n" +
"                <div class=\"panel-body\" style=\"display: none;\">\r\n" +
"                    <div class=\"row\">\r\n" +
"                        <div class=\"col-xs-12\">\r\n" +
"                            <div class=\"table-responsive\">\r\n" +
"                                <table id=\"licensesUsedTable\" class=\"table vertical-middle\" style=\"width: 100%\"></table>\r\n" +
"                            </div>\r\n" +
"                        </div>\r\n" +
"                    </div>\r\n" +
"                </div>\r\n" +
"            </div>\r\n" +
"        </div>\r\n" +
"    </div>\r\n" +
"</div>\r\n" +
"\r\n");

// Href resolves the "~/" path against the application root. For example, an application hosted
// under /app gets /app/ViewModels/ToolsViewModel.js. The result is written inside the src
// attribute's quotes, which the next literal closes.
WriteLiteral("<script src=\"");

            
            #line 474 "..\..\Views\Syrato\Tools.cshtml"
           // The view model script loads in the page body, before the scripts section, so
           // ToolsViewModel is defined when document.ready runs.
           Write(Href("~/ViewModels/ToolsViewModel.js"));

#line default
#line hidden
WriteLiteral("\"></script>\r\n");

            
            #line 475 "..\..\Views\Syrato\Tools.cshtml"
// Everything inside this lambda is written where the layout renders the "scripts" section, not at
// this point in the body.
DefineSection("scripts", () => {

#line default
#line hidden
WriteLiteral("\r\n");

            
            #line 476 "..\..\Views\Syrato\Tools.cshtml"
// The table scripts for the log clients and licences panels come from partials. They are output
// ahead of the inline script that binds the page.
Html.RenderPartial("_AppLogTableJsPartial");

#line default
#line hidden
WriteLiteral("\r\n");

            
            #line 477 "..\..\Views\Syrato\Tools.cshtml"
// Written straight into the output inside the section, after the log client partial and before the
// inline script. It receives this page's ViewData.
Html.RenderPartial("_LicensesUsedTableJsPartial");

#line default
#line hidden
// The inline script below caches jQuery handles for the lookup and search controls once, at ready
// time. searchRequest holds the last service reload request, so a later click can abort it. The
// #server selectize is created with create: true, so the user can type a URL that is not in the
// loaded list. selectOnTab lets Tab pick the highlighted option.
WriteLiteral("\r\n");

// Any Knockout bindings already on #toolsView are cleared before binding, because applying
// bindings twice to the same element throws. The view model supplies the ping target, the button
// state and the ping output.
WriteLiteral("    <script type=\"text/javascript\">\r\n" +
"        $(document).ready(function () {\r\n" +
"\r\n" +
"            var viewModel = new ToolsViewModel();\r\n" +
"            var element = document.getElementById(\"toolsView\");\r\n" +
"            if (ko.dataFor(element))\r\n" +
"                ko.cleanNode(element);\r\n" +
"\r\n" +
"            ko.applyBindings(viewModel, element);\r\n" +
"\r\n" +
"            var treeviewServices = $(\"#treeViewServices\");\r\n" +
"            var hostnameWait = $(\"#hostnameWait\");\r\n" +
"            var outputHostName = $(\"#outputHostName\");\r\n" +
"            var outputIpAddress = $(\"#outputIpAddress\");\r\n" +
"            var convertHostname = $(\"#convertHostname\");\r\n" +
"            var convertIpAddress = $(\"#convertIpAddress\");\r\n" +
"            var searchTime = $(\"#searchTime\");\r\n" +
"            var outputDatabaseBackup = $(\"#outputDatabaseBackup\");\r\n" +
"            var searchRequest;\r\n" +
"\r\n" +
"            var serverSelectize = $(\"#server\").selectize({ selectOnTab: true, create: true })[0].selectize;\r\n" +
"\r\n" +
"            async function loadEtiConnections() {\r\n" +
"                try {\r\n" +
"                    serverSelectize.addOption({ text: \"EasyTimer-Verbindungen werden ermittelt...\", value: \"detecting\" });\r\n" +
"                    const etiConnections = await $.get(\"");

                
                #line 500 "..\..\Views\Syrato\Tools.cshtml"
                                         // loadEtiConnections first adds a placeholder option with
                                         // value "detecting", then awaits a GET to this action. It
                                         // expects an array of objects with ConnectionString and
                                         // IsDefault, and uses ConnectionString as both the text
                                         // and the value of each option. The first entry with a
                                         // truthy IsDefault becomes the selection. A non-array
                                         // reply throws into the catch, which only logs it, so the
                                         // list then stays without loaded entries. The finally
                                         // block removes the placeholder on every path. The
                                         // function is called without await, so the rest of the
                                         // setup runs while it loads.
                                         Write(Url.Action("GetEtiConnections", "Syrato"));

#line default
#line hidden
WriteLiteral("\");\r\n" +
"                    if (Array.isArray(etiConnections)) {\r\n" +
"                        const selectables = etiConnections.map(x => ({ text: x.ConnectionString, value: x.ConnectionString }));\r\n" +
"                        selectables.forEach(data => serverSelectize.addOption(data));\r\n" +
"                    } else\r\n" +
"                        throw new Error(\"Unexpected EtiConnections response\");\r\n" +
"                    serverSelectize.refreshOptions(false);\r\n" +
"                    const defaultConnection = etiConnections.find(x => x.IsDefault);\r\n" +
"                    if (defaultConnection !== undefined)\r\n" +
"                        serverSelectize.setValue(defaultConnection.ConnectionString);\r\n" +
"                } catch (error) {\r\n" +
"                    console.error(error);\r\n" +
"                } finally {\r\n" +
"                    serverSelectize.removeOption(\"detecting\");\r\n" +
"                }\r\n" +
"            }\r\n" +
"\r\n" +
"            loadEtiConnections();\r\n" +
"\r\n" +
"            function toHttp(connectionString) {\r\n" +
"                if (connectionString.startsWith(\"http\"))\r\n" +
"                    return connectionString;\r\n" +
"                return `http://${connectionString}`;\r\n" +
"            }\r\n" +
"\r\n" +
"            async function ensureEtiToken(etiConnection) {\r\n" +
"                const ifrm = $(`<iframe src=\"${toHttp(etiConnection)}\" width=\"0\" height=\"0\"><iframe/>`);\r\n" +
"                $(document.body).append(ifrm);\r\n" +
"                await Promise.delay(2000);\r\n" +
"                ifrm.remove();\r\n" +
"            }\r\n" +
"\r\n" +
"            const blacklistButton = $(\"#FillBlacklistButton\");\r\n" +
"            blacklistButton.on(\"click\",\r\n" +
"                async () => {\r\n" +
"                    const blackListLabel = $(\"#BlacklistLabel\");\r\n" +
"                    try {\r\n" +
"                        blacklistButton.prop(\"disabled\", true);\r\n" +
"                        const hasConfirmed = await BootstrapDialog.confirmAsync('Möchten Sie die Aufträge wirklich verbergen? Diese Aktion kann nicht rückgängig gemacht werden');\r\n" +
"                        if (hasConfirmed === false) return;\r\n" +
"                        blackListLabel.text(\"Wird durchgeführt, bitte warten ...\");\r\n" +
"                        blackListLabel.css(\"color\", \"red\");\r\n" +
"                        const selectedConnection = serverSelectize.getValue();\r\n" +
"                        if (selectedConnection === undefined || selectedConnection === null || selectedConnection === \"\") {\r\n" +
"                            blackListLabel.text(\"Es muss eine AMG-ETI URL ausgewählt werden!\");\r\n" +
"                            return;\r\n" +
"                        }\r\n" +
"                        await ensureEtiToken(selectedConnection);\r\n" +
"                        const tokenJson = localStorage.getItem(\"syrato.auth.token\");\r\n" +
"                        if (tokenJson === null || tokenJson === \"\") {\r\n" +
"                            blackListLabel.text('Persistente Anmeldung (\"Angemeldet bleiben\") mit voller Berechtigung im AMG-ETI benötigt!');\r\n" +
"                            return;\r\n" +
"                        }\r\n" +
"                        const etiAuthTokenResponse = JSON.parse(tokenJson);\r\n" +
"                        const authorizationHeaderValue = \"Bearer \" + etiAuthTokenResponse.token;\r\n" +
"                        const connectionString = `${toHttp(selectedConnection)}/api/JobBlacklist/FillBlacklist`;\r\n" +
"                        await $.ajax({\r\n" +
"                            url: connectionString,\r\n" +
"                            type: \"GET\",\r\n" +
"                            headers: { \"Authorization\": authorizationHeaderValue }\r\n" +
"                        });\r\n" +
"                        blackListLabel.css(\"color\", \"green\");\r\n" +
"                        blackListLabel.text(\"Erfolgreich durchgeführt\");\r\n" +
"                    } catch (error) {\r\n" +
"                        console.error(error);\r\n" +
"                        blackListLabel.text(\"Es ist etwas schief gelaufen\");\r\n" +
"                    } finally {\r\n" +
"                        blacklistButton.prop(\"disabled\", false);\r\n" +
"                    }\r\n" +
"                });\r\n" +
"\r\n" +
"            searchTime.keydown(function(e) {\r\n" +
"                if (!((e.keyCode > 95 && e.keyCode < 106) || (e.keyCode > 47 && e.keyCode < 58) || e.keyCode === 8)) {\r\n" +
"                    return false;\r\n" +
"                }\r\n" +
"                return true;\r\n" +
"            });\r\n" +
"\r\n" +
"\r\n" +
"            function setFirewallRulesStatusLabel() {\r\n" +
"                $.post(window.getServerMigrationStatusAction)\r\n" +
"                    .done(function(response) {\r\n" +
"                        if (response.Success === true && response.Object === true) $('#firewallRulesCurrentState').text(\"Aktiviert\");\r\n" +
"                        if (response.Success === true && response.Object === false) $('#firewallRulesCurrentState').text(\"Deaktiviert\");\r\n" +
"                        if (response.Success === false) BootstrapDialog.alert(response.ErrorMessage);\r\n" +
"                    });\r\n" +
"            }\r\n" +
"\r\n" +
"            setFirewallRulesStatusLabel();\r\n" +
"\r\n" +
"            $('#serverMigrationFirwallRulesToggleButton').click(function() {\r\n" +
"                $('#firewallrulesToggleWait').show();\r\n" +
"                $('#serverMigrationFirwallRulesToggleButton').prop('disabled', 'disabled');\r\n" +
"                $.post(window.toggleServerMigrationFirewallRules)\r\n" +
"                    .done(function(response) {\r\n" +
"                        if (response.Success === true && response.Object === 'on') $('#serverMigrationStatus').show();\r\n" +
"                        if (response.Success === true && response.Object === 'off') $('#serverMigrationStatus').hide();\r\n" +
"                        if (response.Success === false) BootstrapDialog.alert(response.ErrorMessage);\r\n" +
"                        setFirewallRulesStatusLabel();\r\n" +
"\r\n" +
"                        setTimeout(function() {\r\n" +
"                                $('#firewallrulesToggleWait').hide();\r\n" +
"                                $('#serverMigrationFirwallRulesToggleButton').prop('disabled', '');\r\n" +
"                            },\r\n" +
"                            12000);\r\n" +
"                    });\r\n" +
"\r\n" +
"            });\r\n" +
"\r\n" +
"            $('#singleWorkstationModeToggleButton').click(function() {\r\n" +
"                $('#singleWorkstationModeToggleWait').show();\r\n" +
"                $(\"#singleWorkstationModeWaitText\").show();\r\n" +
"                $(\"#singleWorkstationModeCurrentState\").hide();\r\n" +
"                $('#singleWorkstationModeToggleButton').prop('disabled', 'disabled');\r\n" +
"                $.post(window.toggleSingleWorkstationMode);\r\n" +
"                setTimeout(function() {\r\n" +
"                        window.location.reload();\r\n" +
"                    },\r\n" +
"                    25000);\r\n" +
"            });\r\n" +
"\r\n" +
"            singleWorkstationModeStatusLabel();\r\n" +
"\r\n" +
"            function singleWorkstationModeStatusLabel() {\r\n" +
"                $.post(window.getSingleWorkstationModeStatusAction)\r\n" +
"                    .done(function(response) {\r\n" +
"                        if (response.Success === true && response.Object === true) $('#singleWorkstationModeCurrentState').text(\"Aktiviert\");\r\n" +
"                        if (response.Success === true && response.Object === false) $('#singleWorkstationModeCurrentState').text(\"Deaktiviert\");\r\n" +
"                        if (response.Success === false) BootstrapDialog.alert(response.ErrorMessage);\r\n" +
"                    });\r\n" +
"            }\r\n" +
"\r\n" +
"            $('#transmitSystemInfoButton').click(function() {\r\n" +
"                $.post(\"");

                
                #line 658 "..\..\Views\Syrato\Tools.cshtml"
                // The handlers set up above follow these rules. The search time keydown filter
                // lets through only top-row digits (48–57), keypad digits (96–105) and Backspace
                // (8); returning false blocks every other key, including Tab, arrows and Delete.
                // The firewall toggle shows its spinner, disables its button and posts; when the
                // post succeeds, it refreshes the status label and re-enables the button after 12
                // seconds, because '' is falsy. The single-workstation toggle posts without
                // waiting and reloads the page after 25 seconds. Its status function is called
                // before its declaration, which works because function declarations are hoisted.
                Write(Url.Action("SendSystemInfo", "Clients"));

#line default
#line hidden
// The confirmation snackbar shows only on success. A failed post gives the user no message.
WriteLiteral("\").done(function() {\r\n" +
"                    $.snackbar({\r\n" +
"                        content: \'<span class=\"mdi mdi-information\"></span> Systeminformationen erfolgreich übertragen\',\r\n" +
"                        htmlAllowed: true,\r\n" +
"                        timeout: 10000\r\n" +
"                    });\r\n" +
"                });\r\n" +
"\r\n" +
"            });\r\n" +
"\r\n" +
"\r\n" +
"            function getServicesInfo(value) {\r\n" +
"                var time = parseInt(searchTime.val());\r\n" +
"                if (value !== \"\") {\r\n" +
"                    $.post(\"");

                
                #line 673 "..\..\Views\Syrato\Tools.cshtml"
                       // getServicesInfo reads the search time with parseInt, so "30" gives 30.
                       // The value passed in comes from $("#SortType").val(), which is one of the
                       // three option values. Unlike the reload, this request is not stored in
                       // searchRequest, so changing the grouping does not abort a running reload,
                       // and neither request cancels the other's showtree call.
                       Write(Url.Action("GetCachedJsonServicesInfo", "SYRATO"));

#line default
#line hidden
// The grouping dropdown asks for the cached service list re-sorted by the chosen value (0 Host, 1
// Contract, 2 Scope). The current search time is sent with it, and an empty value sends nothing.
WriteLiteral("\", { sortBy: value, waitTime: time })\r\n" +
"                        .done(function(response) {\r\n" +
"                            showtree(response);\r\n" +
"                        });\r\n" +
"                }\r\n" +
"            }\r\n" +
"\r\n" +
"            $(\'#SortType\').change(function() {\r\n" +
"                getServicesInfo($(\"#SortType\").val());\r\n" +
"            });\r\n" +
"\r\n" +
"            $(\"#StartSearch\").click(function() {\r\n" +
"                    var time = parseInt(searchTime.val());\r\n" +
"                    if (searchRequest) {\r\n" +
"                        searchRequest.abort();\r\n" +
"                    }\r\n" +
"                    $(\"#searchWait\").show();\r\n" +
"                    $(\"#treeViewComponent\").hide();\r\n" +
"                    $(\"#SortType\").val(\"0\");\r\n" +
"                    searchRequest = $.post(\"");

                
                #line 705 "..\..\Views\Syrato\Tools.cshtml"
                                      // Showing #searchWait and hiding #treeViewComponent keeps
                                      // the old tree out of view until showtree swaps them back.
                                      // Aborting the previous jqXHR rejects it, so its done
                                      // callback never calls showtree. The reload posts only
                                      // waitTime, with no grouping value.
                                      Write(Url.Action("GetReloadedServicesInfo", "SYRATO"));

#line default
#line hidden
// "Start search" aborts any pending reload request before sending a new one, so only the newest
// response renders. It also resets the grouping to Host (0), since a fresh reload is shown in that
// order. showtree rebuilds the whole tree from each response and collapses it without firing
// events, so an earlier expansion or search highlight is lost.
WriteLiteral("\", { waitTime: time })\r\n" +
"                        .done(function(response) { showtree(response) });\r\n" +
"                }\r\n" +
"            );\r\n" +
"\r\n" +
"            function showtree(response) {\r\n" +
"                treeviewServices.treeview({ data: response });\r\n" +
"                $(\"#searchWait\").hide();\r\n" +
"                $(\"#treeViewComponent\").show();\r\n" +
"                treeviewServices.treeview(\'collapseAll\', { silent: true });\r\n" +
"            }\r\n" +
"\r\n" +
"            $(\"#StartTreeSearch\").click(function() {\r\n" +
"\r\n" +
"                treeviewServices.treeview(\'collapseAll\', { silent: true });\r\n" +
"                var pattern = $(\'#input-search\').val();\r\n" +
"                var options = { ignoreCase: true, exactMatch: false, revealResults: true };\r\n" +
"                var search = treeviewServices.treeview(\'search\', [pattern, options]);\r\n" +
"                treeviewServices.treeview(\'expandNode\', [search, { silent: true }]);\r\n" +
"            });\r\n" +
"\r\n" +
"            convertIpAddress.click(function() {\r\n" +
"                convertIpAddress.prop(\'disabled\', true);\r\n" +
"                var ipAddress = $(\"#inputIpAddress\").val();\r\n" +
"                outputHostName.text(\"\");\r\n" +
"                hostnameWait.show();\r\n" +
"                $.post(\"");

                
                #line 738 "..\..\Views\Syrato\Tools.cshtml"
                // The tree search handler above collapses the tree, then searches it for the typed
                // pattern, ignoring case and matching substrings. revealResults opens the path to
                // each hit, and the returned matches are expanded without firing events. In the
                // lookup below, the hostname is shown with .text, so the reply appears as plain
                // text. The fail branch puts a fixed error message in the same field.
                Write(Url.Action("ConvertIpAddressToHostname", "SYRATO"));

#line default
#line hidden
// The button is disabled for the length of the request and re-enabled on both done and fail. The
// hostname field is cleared first, so a stale result never stays visible next to the spinner.
WriteLiteral("\", { ipAddress: ipAddress })\r\n" +
"                    .done(function(response) {\r\n" +
"                        outputHostName.text(response);\r\n" +
"                        hostnameWait.hide();\r\n" +
"                        convertIpAddress.prop(\'disabled\', false);\r\n" +
"                    })\r\n" +
"                    .fail(function() {\r\n" +
"                        convertIpAddress.prop(\'disabled\', false);\r\n" +
"                        outputHostName.text(\"Fehler beim Auflösen der IP-Adresse\");\r\n" +
"                        hostnameWait.hide();\r\n" +
"\r\n" +
"                    });\r\n" +
"            });\r\n" +
"\r\n" +
"            convertHostname.click(function() {\r\n" +
"                outputIpAddress.empty();\r\n" +
"                convertHostname.prop(\'disabled\', true);\r\n" +
"                var inputHostname = $(\"#inputHostname\").val();\r\n" +
"                $.post(\"");

                
                #line 766 "..\..\Views\Syrato\Tools.cshtml"
                // This panel has no spinner; only the button's disabled state shows that a request
                // is running. On success each array element is concatenated into an li string and
                // appended, so it is inserted as HTML. On failure a single error item is appended
                // to the emptied list.
                Write(Url.Action("ConvertHostnameToIpAddress", "SYRATO"));

#line default
#line hidden
// The response is read as an array of addresses, one list item each. An empty array leaves the
// list empty with no message, and the list is cleared before each request.
WriteLiteral("\", { hostname: inputHostname })\r\n" +
"                    .done(function(response) {\r\n" +
"                        for (let i = 0; i < response.length; i++) {\r\n" +
"                            outputIpAddress.append(\"<li>\" + response[i] + \"</li>\");\r\n" +
"                        }\r\n" +
"                        convertHostname.prop(\'disabled\', false);\r\n" +
"                    })\r\n" +
"                    .fail(function() {\r\n" +
"                        convertHostname.prop(\'disabled\', false);\r\n" +
"                        outputIpAddress.append(\"<li>Fehler beim Auflösen des Hostnamen</li>\");\r\n" +
"                    });\r\n" +
"            });\r\n" +
"\r\n" +
"            var databasesSelectize = $(\"#databases\").selectize({\r\n" +
"                selectOnTab: true,\r\n" +
"                maxItems: null,\r\n" +
"                onChange: function(value) {\r\n" +
"                    var items = $(\"#databases\").selectize()[0].selectize.items;\r\n" +
"                    if (items && items.length > 0) $(\"#startDatabaseBackup\").prop(\"disabled\", false);\r\n" +
"                }\r\n" +
"            })[0].selectize;\r\n" +
"\r\n" +
"            (function() {\r\n" +
"                $.post(\"");

                
                #line 786 "..\..\Views\Syrato\Tools.cshtml"
                   // The databases selectize allows any number of selected items, because maxItems
                   // is null. Its onChange reads the current items back from the instance and
                   // enables the backup button once at least one item is chosen; it never disables
                   // the button. The loader below is an immediately invoked function, so it runs
                   // once during setup. addOption receives response.Object as it stands; with
                   // selectize's default fields, each entry needs value and text properties. A
                   // failed post shows the error text argument in an alert.
                   Write(Url.Action("GetSqlDatabases", "Connections"));

#line default
#line hidden
// The database list is loaded once when the page opens. The select is enabled only when Success is
// true and Object is non-null, and it stays disabled otherwise. Clearing the options first means a
// second load does not duplicate entries.
WriteLiteral("\")\r\n" +
"                    .done(function(response) {\r\n" +
"                        if (response.Success === true && response.Object != null) {\r\n" +
"                            databasesSelectize.clearOptions();\r\n" +
"                            databasesSelectize.addOption(response.Object);\r\n" +
"                            databasesSelectize.refreshOptions(false);\r\n" +
"                            databasesSelectize.enable();\r\n" +
"                        } else {\r\n" +
"                            databasesSelectize.disable();\r\n" +
"                        }\r\n" +
"                    })\r\n" +
"                    .fail(function(xhr, status, error) {\r\n" +
"                        BootstrapDialog.alert(error);\r\n" +
"                    });\r\n" +
"            })();\r\n" +
"\r\n" +
"            $(\"#startDatabaseBackup\").click(function() {\r\n" +
"                $(\"#databasesBackupRunning\").addClass(\"loading5dots-container\");\r\n" +
"                $(\"#startDatabaseBackup\").prop(\"disabled\", true);\r\n" +
"                $.each(databasesSelectize.items,\r\n" +
"                    function(index, databaseName) {\r\n" +
"                        $.post(\"");

                
                #line 814 "..\..\Views\Syrato\Tools.cshtml"
                           // The backup button starts disabled and is enabled by the selectize
                           // onChange once at least one item is chosen. Clicking it disables it
                           // again and shows the spinner by adding the container class.
                           Write(Url.Action("CheckDatabaseByName", "Connections"));

#line default
#line hidden
// Each selected database is checked separately and only backed up if the check returns Success
// with a non-null Object. Every branch, success or error, ends in checkIsLastAction with the
// item's index, and the button and spinner are reset only when that index equals items.length - 1.
// With three items, the reset fires when the callback for index 2 arrives, whether or not the
// callbacks for 0 and 1 have already come back.
WriteLiteral("\",\r\n" +
"                                { databaseName: databaseName })\r\n" +
"                            .done(function(response) {\r\n" +
"                                if (response.Success === true && response.Object != null) {\r\n" +
"                                    outputDatabaseBackup.append(\"<li>\" + response.Object + \"</li>\");\r\n" +
"                                    backupDatabase(index, databaseName);\r\n" +
"                                } else {\r\n" +
"                                    addErrorLogEntry(index, response.ErrorMessage);\r\n" +
"                                }\r\n" +
"                            })\r\n" +
"                            .fail(function(xhr, status, error) {\r\n" +
"                                addErrorLogEntry(index, error);\r\n" +
"                            });\r\n" +
"\r\n" +
"                    });\r\n" +
"            });\r\n" +
"\r\n" +
"            function backupDatabase(index, databaseName) {\r\n" +
"                $.post(\"");

                
                #line 850 "..\..\Views\Syrato\Tools.cshtml"
                   // backupDatabase is reached only after the check for that database succeeded.
                   // It carries the original index forward, so checkIsLastAction can tell whether
                   // this was the last selected item. checkIsLastAction reads
                   // databasesSelectize.items.length when each callback runs, not when the button
                   // was clicked, so it matches the click-time count only while the selection
                   // stays unchanged during the backups. addErrorLogEntry writes the message in
                   // red and then takes the same last-item check, so failures also count toward
                   // the reset.
                   Write(Url.Action("BackupDatabaseByName", "Connections"));

#line default
#line hidden
// A successful start is reported twice: as a sidebar message linking to the connections page and
// as a line in the backup log, which adds " MB" to DatabaseSize. The server messages are added to
// the list as HTML, not as text. The clear(true) in checkIsLastAction empties the selection
// without firing onChange, so the button is enabled again only by code, not by the change handler.
WriteLiteral("\", { databaseName: databaseName })\r\n" +
"                    .done(function(response) {\r\n" +
"                        if (response.Success === true && response.Object != null) {\r\n" +
"                            window.showSnackSidebarMessage(\"Datenbank-Backup\",\r\n" +
"                                \"für \" +\r\n" +
"                                response.Object.DatabaseName +\r\n" +
"                                \" erfolgreich gestartet.<br>Datenbankgröße: \" +\r\n" +
"                                response.Object.DatabaseSize,\r\n" +
"                                window.showConnectionsAction,\r\n" +
"                                window.SnackSidebarMessageType.Success);\r\n" +
"                            outputDatabaseBackup.append(\"<li>\" +\r\n" +
"                                response.Object.DatabaseName +\r\n" +
"                                \" Backup erfolgreich gestartet. Datebankgröße: \" +\r\n" +
"                                response.Object.DatabaseSize +\r\n" +
"                                \" MB</li>\");\r\n" +
"                            checkIsLastAction(index);\r\n" +
"                        } else {\r\n" +
"                            addErrorLogEntry(index, response.ErrorMessage);\r\n" +
"                        }\r\n" +
"                    })\r\n" +
"                    .fail(function(xhr, status, error) {\r\n" +
"                        addErrorLogEntry(index, error);\r\n" +
"                    });\r\n" +
"            }\r\n" +
"\r\n" +
"            function addErrorLogEntry(index, message) {\r\n" +
"                outputDatabaseBackup.append(\"<li style=\'color:#E20623\'>\" + message + \"</li>\");\r\n" +
"                checkIsLastAction(index);\r\n" +
"            }\r\n" +
"\r\n" +
"            function checkIsLastAction(index) {\r\n" +
"                if (databasesSelectize.items.length - 1 === index) {\r\n" +
"                    $(\"#startDatabaseBackup\").prop(\"disabled\", false);\r\n" +
"                    databasesSelectize.clear(true);\r\n" +
"                    $(\"#databasesBackupRunning\").removeClass(\"loading5dots-container\");\r\n" +
"                }\r\n" +
"            }\r\n" +
"        });\r\n" +
"    </script>\r\n");

            
            #line 896 "..\..\Views\Syrato\Tools.cshtml"
}

#line default
#line hidden
);

// This closing tag is written after the section definition, so it lands in the body output.
WriteLiteral("\r\n</div>");

        }
    }
}
