/*
 * Renders an error page from an MVC HandleErrorInfo model. It sets the page title, shows the
 * exception message as a heading, and adds a collapsible details panel that lists the controller,
 * the action and the full exception. Execute writes the markup strictly in document order. It
 * interleaves fixed HTML fragments passed to WriteLiteral with model values passed to Write, which
 * HTML-encodes them. ApplicationInstance gives typed access to the running application object.
 */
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
    
    #line 2 "../../Views/Error/Index.cshtml"
    using System.Web.Http;
    
    #line default
    #line hidden
    
    #line 3 "../../Views/Error/Index.cshtml"
    using System.Web.Http.Controllers;
    
    #line default
    #line hidden
    
    #line 4 "../../Views/Error/Index.cshtml"
    using System.Web.Http.Description;
    
    #line default
    #line hidden
    
    #line 5 "../../Views/Error/Index.cshtml"
    
    #line default
    #line hidden
    
    #line 6 "../../Views/Error/Index.cshtml"
    using System.Net.Http;
    
    #line default
    #line hidden
    
    #line 7 "../../Views/Error/Index.cshtml"
    using System.Net.Http.Formatting;
    
    #line default
    #line hidden
    
    #line 8 "../../Views/Error/Index.cshtml"
    
    #line default
    #line hidden
    
    #line 9 "../../Views/Error/Index.cshtml"
    
    #line default
    #line hidden
    
    #line 10 "../../Views/Error/Index.cshtml"
    using System.Net.Http.Headers;
    
    #line default
    #line hidden
    
    #line 11 "../../Views/Error/Index.cshtml"
    
    #line default
    #line hidden
    
    #line 12 "../../Views/Error/Index.cshtml"
    
    #line default
    #line hidden
    
    #line 13 "../../Views/Error/Index.cshtml"
    
    #line default
    #line hidden
    
    #line 14 "../../Views/Error/Index.cshtml"
    
    #line default
    #line hidden
    
    #line 15 "../../Views/Error/Index.cshtml"
    
    #line default
    #line hidden
    
    #line 16 "../../Views/Error/Index.cshtml"
    
    #line default
    #line hidden
    
    #line 17 "../../Views/Error/Index.cshtml"
    
    #line default
    #line hidden
    
    #line 19 "../../Views/Error/Index.cshtml"
    
    #line default
    #line hidden
    
#line 2 "../../Views/Error/Index.cshtml"

#line default
#line hidden
    
    /// <summary>
    /// Typing the page to HandleErrorInfo means Model exposes Exception, ControllerName and
    /// ActionName, which are the only model members the markup reads.
    /// </summary>
    public class _Page_Views_Error_Index_cshtml : System.Web.Mvc.WebViewPage<System.Web.Mvc.HandleErrorInfo>
    {
        public _Page_Views_Error_Index_cshtml()
        {
        }
        
#line 2 "../../Views/Error/Index.cshtml"
 /// <summary>
 /// The cast assumes the current HttpApplication is a global_asax instance; any other application
 /// type makes this getter throw InvalidCastException.
 /// </summary>
 protected global_asax ApplicationInstance { 
    get {
        return ((global_asax)Context.ApplicationInstance);
    } 
}

#line default
#line hidden

        /// <summary>
        /// Each call appends to the response in sequence, so the order of these statements is the
        /// order of the emitted HTML. Moving a call would produce broken or misnested tags.
        /// </summary>
        public override void Execute()
        {
            
#line 4 "../../Views/Error/Index.cshtml"
  
	// The title is stored in ViewBag before any markup is written, so any code reading
	// ViewBag.Title later in the request sees it.
	ViewBag.Title = "Fehler";

#line default
#line hidden
            
            WriteLiteral("\r\n\r\n<div>\r\n    <h2>");
            
            #line 11 "../../Views/Error/Index.cshtml"
      // Only the message goes in the heading. Write encodes it, so angle brackets in the message
      // appear as text rather than becoming tags.
      Write(Model.Exception.Message);

            
            #line default
            #line hidden
            WriteLiteral("</h2>\r\n    <a");
            
            #line 12 "../../Views/Error/Index.cshtml"
WriteLiteral(" class=\"btn btn-default\"");

            
            #line default
            #line hidden
            
            #line 12 "../../Views/Error/Index.cshtml"
                                       WriteLiteral(" data-toggle=\"collapse\"");

            
            #line default
            #line hidden
            
            #line 12 "../../Views/Error/Index.cshtml"
                                                                         // The "#errorDetails" selector must match the id
                                                                         // written for the details div. Renaming either one
                                                                         // stops the button from toggling the panel.
                                                                         WriteLiteral(" data-target=\"#errorDetails\"");

            
            #line default
            #line hidden
            
            #line 12 "../../Views/Error/Index.cshtml"
                                                                                                                          WriteLiteral(" aria-expanded=\"false\"");

            
            #line default
            #line hidden
            
            #line 12 "../../Views/Error/Index.cshtml"
                                                                                                                                                                          // aria-controls takes the bare id without the hash,
                                                                                                                                                                          // and it must stay in step with data-target and the
                                                                                                                                                                          // div's id.
                                                                                                                                                                          WriteLiteral(" aria-controls=\"errorDetails\"");

            
            #line default
            #line hidden
            WriteLiteral(">\r\n        Details <span");
            
            #line 13 "../../Views/Error/Index.cshtml"
WriteLiteral(" class=\"glyphicon glyphicon-triangle-bottom\"");

            
            #line default
            #line hidden
            WriteLiteral("></span>\r\n    </a>\r\n    <div");
            
            #line 15 "../../Views/Error/Index.cshtml"
// The "collapse" class starts the panel hidden, which agrees with aria-expanded="false" on the
// button.
WriteLiteral(" class=\"collapse\"");

            
            #line default
            #line hidden
            
            #line 15 "../../Views/Error/Index.cshtml"
                               WriteLiteral(" id=\"errorDetails\"");

            
            #line default
            #line hidden
            WriteLiteral(">\r\n        <p>&nbsp;</p>\r\n        <p><strong>Controller:</strong> ");
            
            #line 17 "../../Views/Error/Index.cshtml"
                                  // ControllerName and ActionName identify where the exception was
                                  // raised, and both pass through Write's encoding.
                                  Write(Model.ControllerName);

            
            #line default
            #line hidden
            WriteLiteral("</p>\r\n        <p><strong>Action:</strong> ");
            
            #line 18 "../../Views/Error/Index.cshtml"
                               Write(Model.ActionName);

            
            #line default
            #line hidden
            WriteLiteral("</p>\r\n        <p><strong>Exception:</strong></p>\r\n        <p>");
            
            #line 20 "../../Views/Error/Index.cshtml"
      // Writing the exception object itself outputs its ToString result, which includes the type,
      // message and stack trace, rather than just the message shown above.
      Write(Model.Exception);

            
            #line default
            #line hidden
            // Closes the details div opened after the button and then the outer div opened first,
            // leaving the nesting balanced.
            WriteLiteral("</p>\r\n    </div>\r\n</div>");
        }
    }
}
