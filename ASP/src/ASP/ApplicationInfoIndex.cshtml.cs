/*
 * Builds the HTML for the application information page from an ApplicationInfoViewModel, writing
 * markup in the order it appears on the page. Execute first sets the page title, then fills a
 * single description list with the assembly version, the OSA and SELLEZO IDs and a registration
 * query, and adds one row per application setting. An inline script at the end copies the query's
 * text to the clipboard. The script finds its elements by the ids registrationQuery and
 * copyQueryBtn, so those ids must stay in step with the markup.
 */
namespace ASP {
    using System;
    using System.Linq;
    using System.Web;
    using System.Web.Helpers;
    using System.Web.Optimization;
    using System.Web.Routing;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.WebPages;
    using System.Web.WebPages.Html;
    using SYRATO.SELLEZO.ServerApp_;
    using SYRATO.SELLEZO.ServerApp_.Controllers;
    using SYRATO.SELLEZO.ServerApp_.Extensions;
    using SYRATO.SELLEZO.ServerApp_.Models;
    using SYRATO.SELLEZO.SharedContracts_;
    
    #line 1 "..\..\..\Views\ApplicationInfo\Index.cshtml"
    using SYRATO.SELLEZO.ServerApp_.Controllers;
    
    #line default
    #line hidden
    using System.ComponentModel.DataAnnotations;
    using System.Linq.Expressions;
    using System.Web.Mvc;

    /// <summary>
    /// Renders the application info page for an ApplicationInfoViewModel: the version, the OSA and
    /// SELLEZO IDs, a registration query with a copy button, and one key/value row per application
    /// setting.
    /// </summary>
    [PageVirtualPathAttribute("~/Views/ApplicationInfo/Index.cshtml")]
    public class _Page_Views_ApplicationInfo_Index_cshtml : System.Web.Mvc.WebViewPage<SYRATO.SELLEZO.ServerApp_.Controllers.ApplicationInfoViewModel> {
        
        #line hidden
        
        public _Page_Views_ApplicationInfo_Index_cshtml() {
        }
        
        /// <summary>
        /// Casts the request context's application instance to global_asax; the cast throws
        /// InvalidCastException if the running application object is of another type.
        /// </summary>
        protected global_asax ApplicationInstance {
            get {
                return ((global_asax)(this.Context.ApplicationInstance));
            }
        }
        
        /// <summary>
        /// Each WriteLiteral emits its text unencoded and each Write HTML-encodes its value, so the
        /// call order here is exactly the order of the output. The dl opened below stays open
        /// through the settings loop and is closed near the end.
        /// </summary>
        public override void Execute() {
            
            #line 2 "..\..\..\Views\ApplicationInfo\Index.cshtml"
            
              
                // Stored in the dynamic ViewBag before any markup is written.
                ViewBag.Title = "Informationen";

            
            #line default
            #line hidden
            
            #line 9 "..\..\..\Views\ApplicationInfo\Index.cshtml"
      
     

           
            
            #line default
            #line hidden
WriteLiteral("\r\n\r\n<div");

WriteLiteral(" class=\"row\"");

WriteLiteral(">\r\n    <div");

WriteLiteral(" class=\"col-xs-12\"");

WriteLiteral(">\r\n        <h2");

WriteLiteral(" class=\"site-title\"");

WriteLiteral(">\r\n            <span");

WriteLiteral(" class=\"mdi mdi-information-outline marginRight5\"");

WriteLiteral(" aria-hidden=\"true\"");

WriteLiteral("></span>\r\n            Informationen\r\n        </h2>\r\n        <dl");

WriteLiteral(" class=\"row\"");

WriteLiteral(">\r\n            <dt");

WriteLiteral(" class=\"col-sm-3 col-lg-2\"");

WriteLiteral(">Version</dt>\r\n            <dd");

WriteLiteral(" class=\"col-sm-9 col-lg-10\"");

WriteLiteral(">");

            
            #line 23 "..\..\..\Views\ApplicationInfo\Index.cshtml"
                 // Uses the assembly that contains MvcApplication, not the assembly of this page,
                 // and prints its assembly version in four parts, for example 1.2.3.4.
                 Write(typeof(SYRATO.SELLEZO.ServerApp_.MvcApplication).Assembly.GetName().Version);

            
            #line default
            #line hidden
WriteLiteral("</dd>\r\n            <dt");

WriteLiteral(" class=\"col-sm-3 col-lg-2\"");

WriteLiteral(">OSA-ID</dt>\r\n            <dd");

WriteLiteral(" class=\"col-sm-9 col-lg-10\"");

WriteLiteral(">");

            
            #line 25 "..\..\..\Views\ApplicationInfo\Index.cshtml"
                 // When OsaSellezoDto is null this writes nothing. The trailing &nbsp; keeps the dd
                 // from being empty, so the grid row keeps its height.
                 Write(Model.OsaSellezoDto?.OsaId);

            
            #line default
            #line hidden
WriteLiteral("&nbsp;</dd>\r\n            <dt");

WriteLiteral(" class=\"col-sm-3 col-lg-2\"");

WriteLiteral(">SELLEZO-ID</dt>\r\n            <dd");

WriteLiteral(" class=\"col-sm-9 col-lg-10\"");

WriteLiteral(">");

            
            #line 27 "..\..\..\Views\ApplicationInfo\Index.cshtml"
                 // Behaves like the OSA-ID row: if OsaSellezoDto is null, only the trailing &nbsp;
                 // is written.
                 Write(Model.OsaSellezoDto?.SellezoId);

            
            #line default
            #line hidden
WriteLiteral("&nbsp;</dd>\r\n            <dt");

WriteLiteral(" class=\"col-sm-3 col-lg-2\"");

WriteLiteral(">Registrierungsquery</dt>\r\n            <dd");

WriteLiteral(" class=\"col-sm-9 col-lg-10\"");

WriteLiteral(">\r\n                <span");

WriteLiteral(" id=\"registrationQuery\"");

// The query is a relative path. With OsaId 12 and SellezoId 34, the span reads
// Customer/Details?osaId=12&sellezoId=34.
WriteLiteral(">Customer/Details?osaId=");

            
            #line 30 "..\..\..\Views\ApplicationInfo\Index.cshtml"
                                                               // With a null OsaSellezoDto both IDs are empty, and the
                                                               // span reads "Customer/Details?osaId=&sellezoId=".
                                                               Write(Model.OsaSellezoDto?.OsaId);

            
            #line default
            #line hidden
WriteLiteral("&sellezoId=");

            
            #line 30 "..\..\..\Views\ApplicationInfo\Index.cshtml"
                                                                                        Write(Model.OsaSellezoDto?.SellezoId);

            
            #line default
            #line hidden
// The &nbsp; sits after the span, so jQuery's text() returns only the query itself.
WriteLiteral("</span>&nbsp;\r\n                <a");

// The click handler in the script below binds to this id.
WriteLiteral(" id=\"copyQueryBtn\"");

WriteLiteral(" class=\"btn btn-default marginRight5\"");

WriteLiteral("><span");

WriteLiteral(" class=\"mdi mdi-content-copy marginRight5\"");

WriteLiteral("></span>Kopieren</a>\r\n            </dd>\r\n\r\n");

            
            #line 34 "..\..\..\Views\ApplicationInfo\Index.cshtml"
             // Any() throws ArgumentNullException when AppSettings is null, so the model must
             // supply a collection; an empty one simply adds no rows.
             if (Model.AppSettings.Any())
            {
                
            
            #line default
            #line hidden
            
            #line 36 "..\..\..\Views\ApplicationInfo\Index.cshtml"
                  
                // Writes one dt/dd pair per entry, in the collection's enumeration order, inside
                // the same dl as the fixed rows above.
                foreach (var item in Model.AppSettings)
                {
                
            
            #line default
            #line hidden
WriteLiteral("                    <dt");

WriteLiteral(" class=\"col-sm-3 col-lg-2\"");

WriteLiteral(">");

            
            #line 39 "..\..\..\Views\ApplicationInfo\Index.cshtml"
                                   // Write HTML-encodes the key, so a key containing < or & is
                                   // shown as text and not read as markup.
                                   Write(item.Key);

            
            #line default
            #line hidden
WriteLiteral("</dt>\r\n");

            
            #line 40 "..\..\..\Views\ApplicationInfo\Index.cshtml"
WriteLiteral("                    <dd");

WriteLiteral(" class=\"col-sm-9 col-lg-10\"");

WriteLiteral(">");

            
            #line 40 "..\..\..\Views\ApplicationInfo\Index.cshtml"
                                                         Write(item.Value);

            
            #line default
            #line hidden
WriteLiteral("&nbsp;</dd>\r\n");

            
            #line 41 "..\..\..\Views\ApplicationInfo\Index.cshtml"
                }
            }

            
            #line default
            #line hidden
// Closes the dl, the column div and the row div, in the reverse order they were opened.
WriteLiteral("        </dl>\r\n    </div>\r\n</div>\r\n\r\n\r\n<script");

WriteLiteral(" type=\"text/javascript\"");

// Needs jQuery's $ to be defined when this runs. On click, the handler copies the span's text into
// a temporary textarea and appends it to the body, because select() needs an element that is in
// the document. It then runs execCommand("Copy") and removes the textarea again. The return value
// of execCommand is not checked, so the page shows nothing either way.
WriteLiteral(">\r\n    $(document).ready(function() {\r\n        $(\"#copyQueryBtn\").click(function() {\r\n            let registrationQuery = $(\"#registrationQuery\").text();\r\n            let textArea = document.createElement(\"textarea\");\r\n            textArea.value = registrationQuery;\r\n            document.body.appendChild(textArea);\r\n            textArea.select();\r\n            document.execCommand(\"Copy\");\r\n            textArea.remove();\r\n        });\r\n    });\r\n</script>");

        }
    }
}
#pragma warning restore 1591
