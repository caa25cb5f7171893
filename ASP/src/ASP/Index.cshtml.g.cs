#pragma warning disable 1591

namespace ASP {
    #line hidden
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
    
    #line 2 "E:\Repos\Sellezo\ASPNET\Views\Contact\Index.cshtml"
    using System.Web.Optimization;
    
    #line default
    #line hidden
    
    #line 3 "E:\Repos\Sellezo\ASPNET\Views\Contact\Index.cshtml"
    using SYRATO.SELLEZO.ServerApp_.Controllers;
    
    #line default
    #line hidden
    using System.Web.Mvc.Html;
    using Microsoft.AspNet.Identity;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("RazorGenerator", "2.0.0.0")]
    [System.Web.WebPages.PageVirtualPathAttribute("~/Views/Contact/Index.cshtml")]
    public class _Page_Views_Contact_Index_cshtml : System.Web.Mvc.WebViewPage<SYRATO.SELLEZO.ServerApp_.Controllers.ContactViewModel> {
        public _Page_Views_Contact_Index_cshtml() {
        }
        protected ASP.global_asax ApplicationInstance {
            get {
                return ((ASP.global_asax)(this.Context.ApplicationInstance));
            }
        }
        public override void Execute() {
            
            #line 5 "E:\Repos\Sellezo\ASPNET\Views\Contact\Index.cshtml"
  
    ViewBag.Title = "Contact";
    Layout = "~/Views/Shared/_Layout.cshtml";

            
            #line default
            #line hidden
            this.WriteLiteral(@"

<style>
        /* Traffic Light Styles */
    .traffic-light {
        display: flex;
        justify-content: space-between;
        width: 90px;
        padding: 5px;
        border: none;
        background-color: lightgray;
    }
    /* Circle Styles */
    .circle {
        width: 25px;
        height: 25px;
        border-radius: 50%;
    }
    /* Active Light Styles */
    .red.active {
        background-color: red;
    }

    .yellow.active {
        background-color: yellow;
    }

    .green.active {
        background-color: green;
    }
    /* Inactive Light Style */
    .inactive {
        background-color: gray;
    }
    /* Progress Bar Styles */
    .progress-bar {
        position: relative;
        width: 120px;
        height: 50px;
        background-color: transparent;
        color: black;
    }
    /* Progress Text Styles */
    .progress-text {
        position: absolute;
        width: 100%;
        height: 25px;
        text-align: center;
    }
</style>


<div");

            this.WriteLiteral(" id=\"ContactView\"");

            this.WriteLiteral(" style=\"margin-left: 15px;\"");

            this.WriteLiteral(">\r\n    <div");

            this.WriteLiteral(" class=\"row\"");

            this.WriteLiteral(">\r\n        <h2");

            this.WriteLiteral(" class=\"site-title\"");

            this.WriteLiteral(">\r\n            <span");

            this.WriteLiteral(" class=\"mdi mdi-email marginRight5\"");

            this.WriteLiteral(" aria-hidden=\"true\"");

            this.WriteLiteral("></span>\r\n            Ihre E-Mail Adressen\r\n        </h2>\r\n        <div");

            this.WriteLiteral(" class=\"col-md-6\"");

            this.WriteLiteral(">\r\n            <div");

            this.WriteLiteral(" class=\"form-group col-xs-6\"");

            this.WriteLiteral(">\r\n                <label");

            this.WriteLiteral(" class=\"control-label\"");

            this.WriteLiteral(" for=\"sellezoEmail\"");

            this.WriteLiteral(">Zentrale </label>\r\n                <input");

            this.WriteLiteral(" id=\"sellezoEmail\"");

            this.WriteLiteral(" class=\"form-control\"");

            this.WriteLiteral(" data-bind=\"value: sellezoEmail\"");

            this.WriteLiteral(" type=\"text\"");

            this.WriteLiteral("></>\r\n                <label");

            this.WriteLiteral(" class=\"control-label\"");

            this.WriteLiteral(" for=\"updatesEmail\"");

            this.WriteLiteral(">Info Mail zu Updates</label>\r\n                <input");

            this.WriteLiteral(" id=\"updatesEmail\"");

            this.WriteLiteral(" class=\"form-control\"");

            this.WriteLiteral(" data-bind=\"value: updatesEmail\"");

            this.WriteLiteral(" type=\"text\"");

            this.WriteLiteral("></>\r\n\r\n                <label");

            this.WriteLiteral(" class=\"control-label\"");

            this.WriteLiteral(" for=\"techEmail\"");

            this.WriteLiteral(">SMS-Service</label>\r\n                <input");

            this.WriteLiteral(" id=\"techEmail\"");

            this.WriteLiteral(" class=\"form-control\"");

            this.WriteLiteral(" data-bind=\"value: techEmail\"");

            this.WriteLiteral(" type=\"text\"");

            this.WriteLiteral("></>\r\n\r\n                <button");

            this.WriteLiteral(" id=\"saveEmail\"");

            this.WriteLiteral(" class=\"btn btn-primary\"");

            this.WriteLiteral("\r\n                        type=\"button\"");

            this.WriteLiteral("\r\n                        style=\"min-width: 138px; margin-top: 10px;\"");

            this.WriteLiteral(">\r\n                    <span");

            this.WriteLiteral(" class=\"mdi mdi-content-save\"");

            this.WriteLiteral("></span>\r\n                    Speichern\r\n                </button>\r\n            </" +
"div>\r\n\r\n        </div>\r\n    </div>\r\n    <div");

            this.WriteLiteral(" class=\"row\"");

            this.WriteLiteral(">\r\n        <h2");

            this.WriteLiteral(" class=\"site-title\"");

            this.WriteLiteral(">\r\n            <span");

            this.WriteLiteral(" class=\"mdi mdi-cellphone-message mdi-20px marginRight5\"");

            this.WriteLiteral(" aria-hidden=\"true\"");

            this.WriteLiteral("></span>\r\n            SMS-Service\r\n        </h2>\r\n        <div");

            this.WriteLiteral(" class=\"col-xs-12\"");

            this.WriteLiteral(">\r\n            <div");

            this.WriteLiteral(" class=\"row\"");

            this.WriteLiteral(">\r\n                <div");

            this.WriteLiteral(" class=\"col-xs-12\"");

            this.WriteLiteral(">\r\n                    <h3>Status</h3>\r\n                </div>\r\n            </" +
"div>\r\n            <div");

            this.WriteLiteral(" class=\"row\"");

            this.WriteLiteral(">\r\n                <div");

            this.WriteLiteral(" class=\"col-xs-9\"");

            this.WriteLiteral(">\r\n                    <div");

            this.WriteLiteral(" style=\"display: flex; align-items: center;\"");

            this.WriteLiteral(">\r\n\r\n                        <div");

            this.WriteLiteral(" class=\"traffic-light\"");

            this.WriteLiteral(">\r\n                            <div");

            this.WriteLiteral(" class=\"circle red\"");

            this.WriteLiteral(" data-bind=\"css: { active: CustomerState() === false, inactive: CustomerStat" +
"e() !== false }, attr: { title: CustomerState() === false ? 'Blacklist' : '' }\"");

            this.WriteLiteral("></div>\r\n                            <div");

            this.WriteLiteral(" class=\"circle yellow\"");

            this.WriteLiteral(" data-bind=\"css: { active: CustomerState() === null, inactive: CustomerState" +
"() !== null }, attr: { title: CustomerState() === null ? 'AdressId fehlt, limit 50 Sms' : '' }\"");

            this.WriteLiteral("></div>\r\n                            <div");

            this.WriteLiteral(" class=\"circle green\"");

            this.WriteLiteral(" data-bind=\"css: { active: CustomerState() === true, inactive: CustomerState()" +
" !== true }, attr: { title: CustomerState() === true ? 'Kein Limit' : '' }\"");

            this.WriteLiteral("></div>\r\n                        </div>\r\n                        <div");

            this.WriteLiteral(" style=\"margin-left: 15px\"");

            this.WriteLiteral(" data-bind=\"text: statusText\"");

            this.WriteLiteral("></div>\r\n\r\n                        <div");

            this.WriteLiteral(" class=\"progress-bar\"");

            this.WriteLiteral(" data-bind=\"visible: progressValue() > 0\"");

            this.WriteLiteral(" style=\"margin-left: 15px;\"");

            this.WriteLiteral("\r\n                             style=\"margin-left: 15px;\"");

            this.WriteLiteral(">\r\n                            <progress");

            this.WriteLiteral(" value=\"0\"");

            this.WriteLiteral(" max=\"50\"");

            this.WriteLiteral(" data-bind=\"value: progressValue\"");

            this.WriteLiteral("></progress>\r\n                            <div");

            this.WriteLiteral(" class=\"progress-text\"");

            this.WriteLiteral(" data-bind=\"text: progressText\"");

            this.WriteLiteral("></div>\r\n                        </div>\r\n\r\n                        <button");

            this.WriteLiteral(" id=\"btnBlacklistSmsService\"");

            this.WriteLiteral("\r\n                                class=\"btn btn-primary\"");

            this.WriteLiteral("\r\n                                style=\"margin-left: 15px;\"");

            this.WriteLiteral("\r\n                                data-bind=\"visible: btnBlacklistSmsServiceVisible, cl" +
"ick: blacklistCustomer\"");

            this.WriteLiteral(">\r\n                            Sperren\r\n                        </button>\r\n            " +
"        </div>\r\n                </div>\r\n                <div");

            this.WriteLiteral(" class=\"col-xs-2\"");

            this.WriteLiteral(">\r\n                </div>\r\n            </div>\r\n\r\n            <div");

            this.WriteLiteral(" class=\"row\"");

            this.WriteLiteral(" style=\"max-height: 500px;\"");

            this.WriteLiteral(">\r\n                <div");

            this.WriteLiteral(" class=\"col-xs-6\"");

            this.WriteLiteral(">\r\n\r\n                    <h3> Nutzungsinformationen </h3>\r\n                    <c" +
"anvas");

            this.WriteLiteral(" id=\"smsInfoChart\"");

            this.WriteLiteral(" data-bind=\"chart: chartData\"");

            this.WriteLiteral("></canvas>\r\n\r\n                    <button");

            this.WriteLiteral(" id=\"smsGetUsageStatisticsBtn\"");

            this.WriteLiteral(" type=\"button\"");

            this.WriteLiteral("\r\n                            style=\"margin-top: 30px; margin-bottom: 30px;" +
" width: 100%\"");

            this.WriteLiteral("\r\n                            class=\"btn btn-warning btn-raised\"");

            this.WriteLiteral("\r\n                            data-bind=\"click: getUsageStatistics, enabl" +
"e: isEnableSmsGetUsageStatisticsBtn\"");

            this.WriteLiteral(">\r\n                        Nutzungsinformationen abrufen\r\n                    " +
"</button>\r\n                </div>\r\n                <div");

            this.WriteLiteral(" class=\"col-xs-6\"");

            this.WriteLiteral(">\r\n                    <h3>Fehlversuche</h3>\r\n                    <table");

            this.WriteLiteral(" class=\"table table-striped\"");

            this.WriteLiteral(">\r\n                        <thead>\r\n                        <tr>\r\n             " +
"               <th>Empfänger</th>\r\n                            <th>Grund</th>\r\n  " +
"                          <th>Sendungsdatum</th>\r\n                        </tr>" +
"\r\n                        </thead>\r\n                        <tbody");

            this.WriteLiteral(" data-bind=\"foreach:  getsmsFailedLogs($root)\"");

            this.WriteLiteral(">\r\n                        <tr>\r\n                            <td");

            this.WriteLiteral(" data-bind=\"text: Recipient\"");

            this.WriteLiteral("></td>\r\n                            <td>\r\n                                <sp" +
"an");

            this.WriteLiteral(" data-bind=\"text: Reason\"");

            this.WriteLiteral("></span>\r\n                            </td>\r\n                            <td");

            this.WriteLiteral(" data-bind=\"dateString: ResultDateTime\"");

            this.WriteLiteral("></td>\r\n                        </tr>\r\n                        </tbody>\r\n         " +
"           </table>\r\n                    <div");

            this.WriteLiteral(" class=\"pagination\"");

            this.WriteLiteral(">\r\n                        <button");

            this.WriteLiteral(" data-bind=\"click: function()  { previousPage($root)}, enable: function()  { p" +
"ageIndex() > 0 }\"");

            this.WriteLiteral("\r\n                                class=\"btn btn-primary btn-raised\"");

            this.WriteLiteral(">\r\n                            Zurück\r\n                        </button>" +
"\r\n                        <span");

            this.WriteLiteral(" data-bind=\"text: pageIndex() + 1\"");

            this.WriteLiteral("></span>\r\n                        <button");

            this.WriteLiteral(" data-bind=\"click: function()  { nextPage($root)}, enable: function()  {pageIn" +
"dex() < maxPageIndex($root)}\"");

            this.WriteLiteral("\r\n                                class=\"btn btn-primary btn-raised\"");

            this.WriteLiteral(">\r\n                            Weiter\r\n                        </button>\r\n      " +
"              </div>\r\n\r\n                </div>\r\n\r\n            </div>\r\n\r\n   " +
"         <div");

            this.WriteLiteral(" class=\"row\"");

            this.WriteLiteral(" style=\"margin-top: 50px;\"");

            this.WriteLiteral(">\r\n                <div");

            this.WriteLiteral(" class=\"col-xs-12\"");

            this.WriteLiteral(">\r\n\r\n                </div>\r\n            </div>\r\n        </div>\r\n    </" +
"div>\r\n</div>\r\n\r\n\r\n<script");

            this.WriteAttribute("src", Tuple.Create(" src=\"", 7235), Tuple.Create("\"", 7273)
            , Tuple.Create(Tuple.Create("", 7241), Tuple.Create<System.Object, System.Int32>(Href("~/ViewModels/ContactViewModel.js")
            , 7241), false)
            );

            this.WriteLiteral("></script>\r\n<script");

            this.WriteLiteral(" type=\"text/javascript\"");

            this.WriteLiteral(">\r\n    $(document).ready(function() {\r\n    var viewModel = new ContactViewModel(\'");

            this.Write(Model.OsaSellezoDto?.OsaId);

            this.WriteLiteral("\',\r\n    \'");

            this.Write(Model.OsaSellezoDto?.SellezoId);

            this.WriteLiteral("\');\r\n    var element = document.getElementById(\"ContactView\");\r\n\r\n    if (k" +
"o.dataFor(element))\r\n    ko.cleanNode(element);\r\n\r\n    ko.applyBindings(vie" +
"wModel, element);\r\n\r\n    $(\"#saveEmail\").click(function() {\r\n    const " +
"email = $(\"#sellezoEmail\").val();\r\n    const techEmail = $(\"#techEmail\").val(" +
");\r\n    const updatesEmail = $(\"#updatesEmail\").val();\r\n    $.post(\"");

            this.Write(Url.Action("SaveEmail", "Contact"));

            this.WriteLiteral(@""",
    { email: email, techEmail: techEmail, updatesEmail: updatesEmail })
    .done(function() {
    window.showSnackSidebarMessage(""E-Mail Adresse erfolgreich gespeichert"", """");
    })
    .fail(function(xhr, status, error) {
    BootstrapDialog.alert(error);
    });
    });

    $.post(""");

            this.Write(Url.Action("GetEmail", "Contact"));

            this.WriteLiteral("\")\r\n    .done(function(response) {\r\n    $(\"#sellezoEmail\").val(response.Object);" +
"\r\n    })\r\n    .fail(function(xhr, status, error) {\r\n    BootstrapDialog.al" +
"ert(error);\r\n    });\r\n    $.post(\"");

            this.Write(Url.Action("GetTechEmail", "Contact"));

            this.WriteLiteral("\")\r\n    .done(function(response) {\r\n    $(\"#techEmail\").val(response.Object" +
");\r\n    })\r\n    .fail(function(xhr, status, error) {\r\n    BootstrapDialog.a" +
"lert(error);\r\n    });\r\n    $.post(\"");

            this.Write(Url.Action("GetUpdatesEmail", "Contact"));

            this.WriteLiteral("\")\r\n    .done(function(response) {\r\n    $(\"#updatesEmail\").val(response.Ob" +
"ject);\r\n    })\r\n    .fail(function(xhr, status, error) {\r\n    BootstrapDial" +
"og.alert(error);\r\n    });\r\n\r\n    });\r\n</script>");

        }
    }
}
#pragma warning restore 1591
