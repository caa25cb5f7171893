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
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.WebPages;
    
    #line 1 "..\..\Views\Connections\Index.cshtml"
    
    #line default
    #line hidden
    
    #line 2 "..\..\Views\Connections\Index.cshtml"
    
    #line default
    #line hidden
    
    #line 3 "..\..\Views\Connections\Index.cshtml"
    
    #line default
    #line hidden
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("RazorGenerator", "2.0.0.0")]
    [System.Web.WebPages.PageVirtualPathAttribute("~/Views/Connections/Index.cshtml")]
    public partial class _Page_Views_Connections_Index_cshtml : System.Web.Mvc.WebViewPage<dynamic>
    {        
        #line hidden

        #region Helpers
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
        protected global_asax ApplicationInstance
        {
			get
			{
				return ((global_asax)(this.Context.ApplicationInstance));
			}
		}
        #endregion

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
        public override void Execute()
        {
  
    ViewBag.Title = "Verbindungsübersicht";

WriteLiteral(@"
<div class=""row"">
    <div class=""col-xs-12"">
        <h2 class=""site-title"">
            <span class=""mdi mdi-lan-connect marginRight5"" aria-hidden=""true""></span>
            Verbindungen verwalten
        </h2>
        <div style=""overflow-x: hidden;margin-top: -15px"">
            <div id=""treeViewLoading"" class=""loading5dots loading5dots-container"">
                <div></div>
                <div></div>
                <div></div>
                <div></div>
                <div></div>
                <span class=""sr-only"">Lädt...</span>
            </div>
        </div>
    </div>
</div>
<div class=""row"">
    <div class=""col-sm-5 col-md-4 col-lg-3"">
        <div class=""panel panel-syrato"">
            <div class=""panel-heading clickable"">
                <h3 class=""panel-title"">
                    <span class=""mdi mdi-lan-connect mdi-20px marginRight5"" aria-hidden=""true""></span>
                    Verbindungen
                    <i class=""glyphicon glyphicon-chevron-up pull-right"" aria-hidden=""true""></i>
                </h3>
            </div>
            <div class=""pa" +
"nel-body\">\r\n                <div class=\"row\">\r\n                    <div class=\"col-xs-12\">\r\n                        <button id=\"addConnection\" type=\"button\" class=\"btn btn-default btn-sm marginBottom20\"><span class=\"mdi mdi-plus marginRight5\"></span>Neue Verbindung</button>\r\n                        <div id=\"treeView\"></div>\r\n                    </div>\r\n                </div>\r\n            </div>\r\n        </div>\r\n    </div>\r\n    <div class=\"col-sm-7 col-md-6 col-lg-4\">\r\n        <div class=\"panel panel-syrato\">\r\n            <div class=\"panel-heading clickable\">\r\n                <h3 class=\"panel-title\">\r\n                    <span class=\"fa fa-plug marginRight5\" aria-hidden=\"true\"></span>\r\n                    Details\r\n                    <i class=\"glyphicon glyphicon-chevron-up pull-right\" aria-hidden=\"true\"></i>\r\n                </h3>\r\n            </div>\r\n            <div class=\"panel-body\">\r\n                <div class=\"row\">\r\n                    <div class=\"col-xs-12\">\r\n");
WriteLiteral("                        <form id=\"editForm\">\r\n                            ");
Write(Html.AntiForgeryToken());

WriteLiteral("\r\n                            <input type=\"text\" id=\"connectionName\" class=\"hidden\" />\r\n                            <input type=\"number\" id=\"connectionType\" name=\"connectionType\" class=\"hidden\" />\r\n                            <button id=\"setAsDefault\" type=\"button\" class=\"btn btn-default btn-sm marginBottom20\" disabled><span class=\"mdi mdi-check marginRight5\"></span> Standard setzen</button>\r\n                            <button id=\"startDatabaseBackup\" type=\"button\" class=\"btn btn-default btn-sm marginBottom20\" disabled><span class=\"mdi mdi-database marginRight5\"></span> Backup erstellen</button>\r\n                            <button id=\"deleteConnection\" type=\"button\" class=\"btn btn-danger btn-sm marginBottom20\" disabled><span class=\"mdi mdi-delete marginRight5\"></span> Löschen</button>\r\n                            <div class=\"form-group\">\r\n                                <label for=\"applicationId\">Verbindungstyp</label>\r\n               " +
"                 <select id=\"applicationId\" class=\"form-control\" name=\"applicationId\"></select>\r\n                            </div>\r\n                            <div class=\"form-group\">\r\n                                <label for=\"name\">Name</label>\r\n                                <input type=\"text\" class=\"form-control\" id=\"name\" name=\"name\">\r\n                            </div>\r\n                            <div id=\"serviceFields\" style=\"display: none\">\r\n                                <div class=\"form-group\">\r\n                                    <label for=\"serviceAddress\">Adresse</label>\r\n                                    <input type=\"text\" name=\"serviceAddress\" id=\"serviceAddress\" class=\"form-control\">\r\n                                </div>\r\n                            </div>\r\n                   " +
"         <div id=\"databaseFields\" style=\"display: none\">\r\n                                <div id=\"serverFormGroup\" class=\"form-group\">\r\n                                    <label for=\"server\">Wählen Sie einen SQL-Server, oder geben Sie ihn ein</label>\r\n                                    <select id=\"server\" class=\"form-control\" name=\"server\"></select>\r\n                                </div>\r\n                                <div class=\"form-group\">\r\n                                    <label>Beim Server anmelden</label>\r\n                                    <div class=\"radio\">\r\n                                        <label>\r\n                                            <input type=\"radio\" name=\"iswinauth\" id=\"winAuth\" value=\"true\">\r\n                                            Windows-Authentifizierung verwenden\r\n         " +
"                               </label>\r\n                                    </div>\r\n                                    <div class=\"radio\">\r\n                                        <label>\r\n                                            <input type=\"radio\" name=\"iswinauth\" id=\"sqlAuth\" value=\"false\" checked>\r\n                                            SQL-Server-Authentifizierung verwenden\r\n                                        </label>\r\n                                    </div>\r\n                                    <div class=\"col-xs-10 col-xs-offset-1 col-md-8 col-md-offset-2\" style=\"margin-bottom: 20px\">\r\n                                        <div class=\"form-group\">\r\n                                            <label for=\"username\">Benutzername</label>\r\n                     " +
"                       <input type=\"text\" class=\"form-control\" id=\"username\" name=\"username\" autocomplete=\"username\">\r\n                                        </div>\r\n                                        <div class=\"form-group\">\r\n                                            <label for=\"password\">Passwort</label>\r\n                                            <input type=\"password\" class=\"form-control\" id=\"password\" name=\"password\" autocomplete=\"new-password\">\r\n                                        </div>\r\n                                    </div>\r\n                                </div>\r\n                                <div id=\"databaseFormGroup\" class=\"form-group\">\r\n                                    <label for=\"database\">Wählen Sie e" +
"inen Datenbanknamen, oder geben Sie ihn ein</label>\r\n                                    <select id=\"database\" class=\"form-control\" name=\"database\"></select>\r\n                                </div>\r\n                                <p><strong>Letzte Datensicherung: </strong><span id=\"lastBackupDate\"></span></p>\r\n                                <p><strong>Datenbankgröße: </strong><span id=\"databaseSize\"></span></p>\r\n                            </div>\r\n                            <div class=\"pull-right\" style=\"margin-top: 10px;\">\r\n                                <button id=\"saveConnection\" type=\"submit\" class=\"btn btn-primary\"><span class=\"mdi mdi-content-save marginRight5\"></span>Speichern</button>\r\n                    " +
"            <button id=\"cancelEdit\" type=\"button\" class=\"btn btn-default\"><span class=\"mdi mdi-close marginRight5\"></span>Abbrechen</button>\r\n                            </div>\r\n                        </form>\r\n\r\n                    </div>\r\n                </div>\r\n            </div>\r\n        </div>\r\n    </div>\r\n</div>\r\n\r\n\r\n<div id=\"editVcsCompanyDescriptionModal\" class=\"modal fade\" data-backdrop=\"static\" role=\"dialog\">\r\n    <div class=\"modal-dialog\" role=\"document\">\r\n        <div class=\"modal-content\">\r\n            <div class=\"modal-header\" style=\"background-color: #329BD6\">\r\n                <button type=\"button\" class=\"close\" data-dismiss=\"modal\" aria-label=\"Close\">\r\n                    <span aria-hidden=\"true\">×</span>\r\n                </button>\r\n                <h4 class=\"modal-title\" style=\"color: #ffffff; font-");
WriteLiteral(@"size: 16px;"">VCS Mandanten Adresse ändern</h4>
            </div>
            <div class=""modal-body"">
                <div class=""row"">

                    <div class=""col-xs-12"">
                        <h5>Die Adresse des Mandanten in der VCS Datenbank muss geändert werden.</h5>
                    </div>
                    
                    <form id=""vcsCompanyDescriptionForm"" style=""margin: 20px"">
                        <div class=""form-group"">
                            <label for=""osaId"">Osa ID</label>
                            <input disabled=""disabled"" type=""text"" class=""form-control"" id=""osaId"" name=""osaId"">
                        </div>
                        <div class=""form-group"">
                            <label for=""vcsDescription"">Firma</label>
                            <input type=""tex" +
"t\" class=\"form-control\" id=\"vcsDescription\" name=\"description\">\r\n                        </div>\r\n                        <div class=\"form-group\">\r\n                            <label for=\"vcsStreet\">Straße / Nr. </label>\r\n                            <input type=\"text\" class=\"form-control\" id=\"vcsStreet\" name=\"street\">\r\n                        </div>\r\n                        <div class=\"form-group\">\r\n                            <label for=\"vcsPostalCode\">Postleitzahl</label>\r\n                            <input type=\"text\" class=\"form-control\" id=\"vcsPostalCode\" name=\"postalCode\">\r\n                        </div>\r\n                        <div class=\"form-group\">\r\n                            <label for=\"vcsCity\">Ort</label>\r\n                            <input type=\"text\" class=\"form-control\" id=\"vcsCit" +
"y\" name=\"city\">\r\n                        </div>\r\n                    </form>\r\n                  \r\n                </div>\r\n            </div>\r\n\r\n            <div class=\"modal-footer\">\r\n                <button id=\"editVcsCompanyDescriptionModalSaveBtn\" type=\"button\" class=\"btn btn-primary\" style=\"margin: 5px;\"><span class=\"mdi mdi-content-save\" style=\"margin-right: 5px\"></span>Speichern</button>\r\n                <button id=\"editVcsCompanyDescriptionModalCancelBtn\" type=\"button\" class=\"btn btn-default\" style=\"margin: 5px;\" data-dismiss=\"modal\"><span class=\"mdi mdi-close\" style=\"margin-right: 5px\"></span>Abbrechen</button>\r\n            </div>\r\n        </div>\r\n    </div>\r\n</div>\r\n\r\n\r\n");
            
            #line 219 "..\..\Views\Connections\Index.cshtml"
DefineSection("scripts", () => {

WriteLiteral("\r\n    <script type=\"text/javascript\">\r\n        $(document)\r\n            .ready(function() {\r\n                var connectionTypeSelectize = $(\"#applicationId\").selectize({\r\n                    labelField: \"Name\",\r\n                    valueField: \"ApplicationId\",\r\n                    searchField: \"Name\",\r\n                    selectOnTab: true,\r\n                    create: false,\r\n                    onClear: function() {\r\n                        $(\"#databaseFields\").hide();\r\n                        $(\"#serviceFields\").hide();\r\n                    },\r\n                    onChange: function(value) {\r\n                        var item = connectionTypeSelectize.options[value];\r\n                        if (item && item.Kind) {\r\n                            $(\"#connectionType\").val(item.Kind);\r\n          " +
"                  switch (item.Kind) {\r\n                            case 1: //Database\r\n                                $(\"#serviceFields\").hide();\r\n                                $(\"#startDatabaseBackup\").show();\r\n                                $(\"#databaseFields\").show();\r\n                                break;\r\n                            case 2: //Service\r\n                                $(\"#databaseFields\").hide();\r\n                                $(\"#startDatabaseBackup\").hide();\r\n                                $(\"#serviceFields\").show();\r\n                                break;\r\n                            }\r\n                        } else {\r\n                            $(\"#connectionType\").val(\'\');\r\n               " +
"         }\r\n                    }\r\n                })[0].selectize;\r\n                var serverSelectize = $(\"#server\").selectize({ selectOnTab: true, create: true })[0].selectize;\r\n                var databasesSelectize = $(\"#database\").selectize({\r\n                    selectOnTab: true,\r\n                    onFocus: function() {\r\n                        $.post(\"");

            
            #line 258 "..\..\Views\Connections\Index.cshtml"
                          Write(Url.Action("GetDatabases", "Connections"));

            
            #line default
            #line hidden
WriteLiteral("\", $(\"#editForm\").serialize())\r\n                            .done(function(data) {\r\n                                if (data.Success === true && data.Object != null) {\r\n                                    initDatabases(data.Object);\r\n                                } else {\r\n                                    console.log(data.ErrorMessage);\r\n                                }\r\n                            })\r\n                            .fail(function(xhr, status, error) {\r\n                                console.log(error);\r\n                            });\r\n                    },\r\n                    onChange: function() {\r\n                        $.post(\"");

            
            #line 272 "..\..\Views\Connections\Index.cshtml"
                          Write(Url.Action("GetLastBackupDate", "Connections"));

            
            #line default
            #line hidden
WriteLiteral("\", $(\"#editForm\").serialize())\r\n                            .done(function(response) {\r\n                                if (response.Success === true && response.Object != null) {\r\n                                    $(\"#lastBackupDate\").text(moment(response.Object).format(\"DD.MM.YYYY HH:mm\"));\r\n                                }\r\n                            });\r\n                        $.post(\"");

            
            #line 277 "..\..\Views\Connections\Index.cshtml"
                          Write(Url.Action("GetDatabaseSize", "Connections"));

            
            #line default
            #line hidden
WriteLiteral("\", $(\"#editForm\").serialize())\r\n                            .done(function(response) {\r\n                                if (response.Success === true && response.Object != null) {\r\n                                    $(\"#databaseSize\").text(response.Object);\r\n                                }\r\n                            });\r\n                    }\r\n                })[0].selectize;\r\n\r\n                var validator = $(\"#editForm\")\r\n                    .validate({\r\n                        rules: {\r\n                            name: { required: true },\r\n                            applicationId: { required: true },\r\n                            server: { required: true },\r\n                            database: { required: true },\r\n                            username: {\r\n                                required: function() {\r\n                                    return $(\"#sqlAuth\")[0].ch" +
"ecked ? true : false;\r\n                                }\r\n                            },\r\n                            serviceAddress: { required: true }\r\n                        }\r\n                    });\r\n\r\n                function loadConnectionTypes() {\r\n                    $.post(\"");

            
            #line 310 "..\..\Views\Connections\Index.cshtml"
                      Write(Url.Action("GetConnectionTypes", "Connections"));

            
            #line default
            #line hidden
WriteLiteral(@""")
                        .done(function(data) {
                            if (data.Success === true) {
                                connectionTypeSelectize.clearOptions();
                                connectionTypeSelectize.addOption(data.Object);
                                connectionTypeSelectize.refreshOptions(false);
                            } else {
                                console.log(data.ErrorMessage);
                            }
                            $(""#serverLoading"").remove();
                        })
                        .fail(function(xhr, status, error) {
                            console.log(error);
                        });
                }

                function loadServers() {
                    serverSelectize.addOption({ text: ""SQL-Server werden ermittelt..."", value: ""detecting"" });
                    $.post(""");

            
            #line 332 "..\..\Views\Connections\Index.cshtml"
                      Write(Url.Action("GetSqlServers", "Connections"));

            
            #line default
            #line hidden
WriteLiteral(@""")
                        .done(function(data) {
                            if (data.Success === true) {
                                serverSelectize.removeOption(""detecting"");
                                serverSelectize.addOption(data.Object);
                                serverSelectize.refreshOptions(false);
                            } else {
                                serverSelectize.removeOption(""detecting"");
                                console.log(data.ErrorMessage);
                            }
                        })
                        .fail(function(xhr, status, error) {
                            serverSelectize.removeOption(""detecting"");
                            console.log(error);
                        });
                }

                function initDatabases(data) {
                    databasesSelectize.addOption(data);
                    $(""#databasesLoading"").remove();
       " +
@"             databasesSelectize.refreshOptions(true);
                }

                function loadConnections() {
                    $(""#treeViewLoading"").addClass(""loading5dots-container"");
                    $.post(window.getConnectionsForTreeAction)
                        .done(function(data) {
                            if (data.Success === true) {
                                initTreeView(data.Object);
                            } else {
                                showSnackSidebarMessage(""Fehler beim Laden der Verbindungen"",
                                    data.ErrorMessage,
                                    window.showConnectionsAction,
                                    SnackSidebarMessageType.Error);
                            }
                        })
                        .fail(function(xhr, status, error) {
                            showSnackSidebarMessage(""Fehler beim Laden der Verbindunge" +
@"n"",
                                error,
                                window.showConnectionsAction,
                                SnackSidebarMessageType.Error);
                        });
                }

                var treeViewConnections;


                function initTreeView(connections) {
                    $(""#treeViewLoading"").removeClass(""loading5dots-container"");
                    treeViewConnections = connections;
                    $(""#treeView"").treeview({
                        data: connections,
                        onNodeSelected: function(event, node) {
                            initEditForm(node);
                            getDbInfo($(""#editForm"").serialize());
                        },
                        onNodeUnselected: function(event, node) {
                            clearEditForm();
                        },
                        showTags: true
                    });
                };

     " +
@"           function initEditForm(connection) {
                    $(""#deleteConnection"").prop(""disabled"", false);
                    $(""#setAsDefault"").prop(""disabled"", false);
                    $(""#startDatabaseBackup"").prop(""disabled"", false);

                    connectionTypeSelectize.addOption({
                        text: connection.ConnectionType.Name,
                        value: connection.ConnectionType.ApplicationId
                    });
                    connectionTypeSelectize.setValue(connection.ConnectionType.ApplicationId);
                    $(""#connectionName"").val(connection.Name);
                    $(""#name"").val(connection.Name);

                    switch (connection.ConnectionType.Kind) {
                    case 1: //Database
                        initEditFormDatabase(connection);
                        break;
                    case 2: //Service
                        $(""#serviceAddress"").val(connection.S" +
@"erviceAddress);
                        break;
                    }

                }

                function initEditFormDatabase(connection) {
                    serverSelectize.addOption({ text: connection.Server, value: connection.Server });
                    serverSelectize.setValue(connection.Server);
                    databasesSelectize.addOption({ text: connection.Database, value: connection.Database });
                    databasesSelectize.setValue(connection.Database, true);

                    if (connection.IsWinAuth) {
                        $(""#winAuth"").prop(""checked"", true);
                        $(""#sqlAuth"").prop(""checked"", false);
                        $(""#username"").prop(""disabled"", true);
                        $(""#password"").prop(""disabled"", true);
                    } else {
                        $(""#sqlAuth"").prop(""checked"", true);
                        $(""#winAuth"").prop(""checked"", fal" +
@"se);
                        $(""#username"").prop(""disabled"", false);
                        $(""#password"").prop(""disabled"", false);
                    }
                    $(""#username"").val(connection.Username);
                    $(""#password"").val(connection.Password);
                    $(""#database"").val(connection.Database);
                }

                function deleteConnection() {
                    var name = $(""#connectionName"").val();
                    $.post(""");

            
            #line 541 "..\..\Views\Connections\Index.cshtml"
                      Write(Url.Action("DeleteConnection", "Connections"));

            
            #line default
            #line hidden
WriteLiteral("\", { connectionName: name })\r\n                        .done(function(data) {\r\n                            if (data.Success === true) {\r\n                                $.snackbar({ content: name + \' erfolgreich gelöscht.\', timeout: 10000 });\r\n                                loadConnections();\r\n                                clearEditForm();\r\n                            } else {\r\n                                console.log(data.ErrorMessage);\r\n                            }\r\n                            $.post(\"");

            
            #line 549 "..\..\Views\Connections\Index.cshtml"
                              Write(Url.Action("RestartDatabaseRelatedServices", "Connections"));

            
            #line default
            #line hidden
WriteLiteral(@""");
                        })
                        .fail(function(xhr, status, error) {
                            console.log(error);
                        });
                }

                function clearEditForm() {
                    validator.resetForm();
                    $(""#connectionType"").val("""");
                    $(""#connectionName"").val("""");
                    $(""#name"").val("""");
                    $(""#username"").val("""");
                    $(""#password"").val("""");
                    $(""#serviceAddress"").val("""");
                    $(""#lastBackupDate"").text("""");
                    $(""#databaseSize"").text("""");
                    connectionTypeSelectize.clear(true);
                    serverSelectize.clear(true);
                    databasesSelectize.clear(true);
                    databasesSelectize.clearOption" +
@"s();
                    $(""#sqlAuth"").prop(""checked"", true);
                    $(""#deleteConnection"").prop(""disabled"", true);
                    $(""#setAsDefault"").prop(""disabled"", true);
                    $(""#startDatabaseBackup"").prop(""disabled"", true);
                }

                function setConnectionAsDefault() {
                    var connection = $(""#connectionName"").val();
                    $.post(""");

            
            #line 579 "..\..\Views\Connections\Index.cshtml"
                      Write(Url.Action("SetAsDefault", "Connections"));

            
            #line default
            #line hidden
WriteLiteral("\", { connectionName: connection })\r\n                        .done(function(data) {\r\n                            if (data.Success === true) {\r\n                                if (connectionTypeSelectize.getValue() === \"9000\") {\r\n                                    $.post(window.UpdateOsaIdAction);\r\n                                }\r\n                                $.snackbar({\r\n                                    content: connection + \' ist jetzt Standard.\',\r\n                                    timeout: 10000\r\n                                });\r\n                                loadConnections();\r\n                            } else {\r\n                                console.log(data.ErrorMessage);\r\n                            }\r\n                        })\r\n                        .fail(function(xhr, status, error) {\r\n                            console.log(error);\r\n                        });\r\n        " +
@"        }

                var formSerialized;
                $(""#editForm"").submit(function(event) {
                    event.preventDefault();
                    if ($(""#editForm"").valid()) {
                        var name = $(""#name"").val(),
                            formSerialized = $(""#editForm"").serialize();
                        let connections = _.flatMap(treeViewConnections, x => x.nodes);
                        if (_.some(connections, x => x.Name === name)) {
                            bootbox.confirm({
                                title:
                                    '<div class=""text-center""><i class=""mdi mdi-alert-circle-outline""></i> Bestätigung erforderlich <i class=""mdi mdi-alert-circle-outline""></i></div>',
                                message: ' Es existiert bereits eine Verbindun" +
@"g mit dem Namen <strong>' +
                                    name +
                                    '</strong>. Beim Speichern, wird diese Verbindungseinstellungen überschrieben. Soll die Verbindung überschrieben werden?',
                                buttons: {
                                    confirm: {
                                        label: 'Ja',
                                        className: 'btn-primary marginRight5'
                                    },
                                    cancel: {
                                        label: 'Nein',
                                        className: 'btn-default pull-right'
                                    }
                                },
                                callback: function(result) {
                                    if (result) {
                                        saveConncection(formSerialized);
                                    }
                                }
                            });
                        } else {
                            saveConncection(formSerialized);
       " +
@"                 }
                    }
                });

                function saveConncection(formSerialized) {
                    var checkVcsDbDescriptionPromise = new Promise(function(resolve, reject) {
                        if (connectionTypeSelectize.getValue() === ""9000"") {
                            $.post(window.getVcsCompanyDescriptonAction, formSerialized).done(function(data) {
                                if (data.Success === true) {
                                    if (data.Object.CompanyDescription.includes(""Mustermann"") ||
                                        data.Object.City.includes(""Irgendwo"")) {
                                        reject(""Beschreibung abgelehnt"");
                                        $(""#osaId"").val(data.Object.OsaId);
                                        $(""#vcsDescription"").val(data.Object.CompanyDescription);
                                        $(""#vcsCity"").val(data.Object.City);
           " +
@"                             $(""#vcsStreet"").val(data.Object.Street);
                                        $(""#vcsPostalCode"").val(data.Object.PostalCode);
                                        $(""#editVcsCompanyDescriptionModal"").modal(""show"");
                                    } else {
                                        resolve(""ok"");
                                    }
                                } else {
                                    showSnackSidebarMessage(""Fehler beim Lesen der Mandantenbeschreibung"", data.ErrorMessage, window.showConnectionsAction, SnackSidebarMessageType.Error);
                                    reject(data.ErrorMessage);
                                }
                            }).fail(function(xhr, status, error) {
                                showSnackSidebarMessage(""Fehler beim Lesen der Mandantenbeschreibung"", error, window.showConnectionsAction, SnackSidebarMessageType.Error);
                                reject(error);
                            });
                        } else {
                            resolve(""ok"");
                        }
                    });
                    checkVcsDbDescriptionPromise.then(
                        function() {
                            saveConnectionCore(formSerialized);
                        }
                    );
                }

                function saveConnectionCore(formSerialized) {
                    $.post(""");

            
            #line 691 "..\..\Views\Connections\Index.cshtml"
                      Write(Url.Action("Save", "Connections"));

            
            #line default
            #line hidden
WriteLiteral("\", formSerialized)\r\n                            .done(function(data) {\r\n                                validator.resetForm();\r\n                                if (data.Success === true) {\r\n                                    loadConnections();\r\n                                    $.snackbar({ content: $(\"#name\").val() + \' erfolgreich gespeichert.\', timeout: 10000 });\r\n                                    if (connectionTypeSelectize.getValue() === \"9000\") {\r\n                                        $.post(window.UpdateOsaIdAction);\r\n                                    }\r\n                                    clearEditForm();\r\n                                    $.post(\"");

            
            #line 700 "..\..\Views\Connections\Index.cshtml"
                                      Write(Url.Action("RestartDatabaseRelatedServices", "Connections"));

            
            #line default
            #line hidden
WriteLiteral("\");\r\n                                } else {\r\n                                    console.log(data.ErrorMessage);\r\n                                }\r\n                            })\r\n                            .fail(function(xhr, status, error) {\r\n                                console.log(error);\r\n                            });\r\n                }\r\n\r\n                $(\"#editVcsCompanyDescriptionModalSaveBtn\").click(function() {\r\n                    updateVcsCompanyDescription();\r\n                });\r\n\r\n                function updateVcsCompanyDescription() {\r\n                    var connectionInfo = $(\"#editForm\").serialize();\r\n                    $(\"#osaId\").prop(\"disabled\", \"\");\r\n                    const vcsCompanyDescription = $(\"#vcsCompanyDescriptionForm\").serialize();\r\n                    $(\"#osaId\").prop(\"disabled\", \"disabled\");\r\n                    const vcsC" +
"ompanyDescriptionChangeViewModel = connectionInfo + \"&\" + vcsCompanyDescription;\r\n                    $.post(window.updateVcsCompanyDescriptonAction,\r\n                            vcsCompanyDescriptionChangeViewModel\r\n                        )\r\n                        .done(function (data) {\r\n                            $(\"#editVcsCompanyDescriptionModal\").modal(\"hide\");\r\n                            if (data.Success === true) {\r\n                                saveConnectionCore(connectionInfo);\r\n                            }\r\n                            else {\r\n                                showSnackSidebarMessage(\"Fehler beim Speichern der Mandatenbeschreibung\",\r\n                                    data.ErrorMessage,\r\n                                    window.showConnectionsAction,\r\n                                    SnackSidebarMessageType.Error);\r\n                    " +
"        }\r\n                        }).fail(function (xhr, status, error) {\r\n                            console.log(error);\r\n                        });\r\n                }\r\n\r\n                function getDbInfo(formSerialized) {\r\n                    $.post(\"");

            
            #line 731 "..\..\Views\Connections\Index.cshtml"
                      Write(Url.Action("GetDbInfo", "Connections"));

            
            #line default
            #line hidden
WriteLiteral("\", formSerialized)\r\n                        .done(function(data) {\r\n                            if (data.Success === true) {\r\n                                $(\"#lastBackupDate\").text(data.Object.lastBackupDate);\r\n                                $(\"#databaseSize\").text(data.Object.size);\r\n                            }\r\n                        })\r\n                        .fail(function(xhr, status, error) {\r\n                            console.log(error);\r\n                        });\r\n                }\r\n\r\n\r\n                $(\"#editForm input[type=radio]\").change(function() {\r\n                    if ($(\"#sqlAuth\")[0].checked) {\r\n                        $(\"#username\").prop(\"disabled\", false);\r\n                        $(\"#password\").prop(\"disabled\", false);\r\n                    } else {\r\n                        $(\"#username\").prop(\"disabled\", true);\r\n                        $(\"#" +
"password\").prop(\"disabled\", true);\r\n                    }\r\n                });\r\n\r\n                $(\"#refreshConnections\").click(function() { initTreeView(loadConnections()); });\r\n                $(\"#setAsDefault\").click(function() { setConnectionAsDefault(); });\r\n                $(\"#addConnection\").click(function() {\r\n                    var tree = $(\"#treeView\").treeview(true);\r\n                    tree.unselectNode(tree.getSelected(), { silent: true });\r\n                    clearEditForm();\r\n                });\r\n                $(\"#cancelEdit\").click(function() {\r\n                    clearEditForm();\r\n          " +
"      });\r\n                $(\"#deleteConnection\").click(function() { deleteConnection() });\r\n\r\n                $(\"#startDatabaseBackup\").click(function() {\r\n                    var formSerialized = $(\"#editForm\").serialize();\r\n                    $.post(\"");

            
            #line 749 "..\..\Views\Connections\Index.cshtml"
                      Write(Url.Action("Backup", "Connections"));

            
            #line default
            #line hidden
WriteLiteral("\", formSerialized)\r\n                        .done(function(response) {\r\n                            if (response.Success === false) {\r\n                                window.showSnackSidebarMessage(\"Datenbank-Backup konnte nicht gestartet werden\",\r\n                                    response.Message,\r\n                                    window.showConnectionsAction,\r\n                                    SnackSidebarMessageType.Error);\r\n                            }\r\n                        });\r\n                });\r\n\r\n                loadConnections();\r\n                loadConnectionTypes();\r\n                loadServers();\r\n            });\r\n    </script>\r\n");
            
            #line default
            #line hidden

});

        }
    }
}
#pragma warning restore 1591
