/*
 * Extends MvcApplication with the class that views cast their application instance to, adding a
 * one-time static flag and a typed profile accessor.
 */
#pragma warning disable 1591

namespace ASP {
    #line hidden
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
    
    public class global_asax : SYRATO.SELLEZO.ServerApp_.MvcApplication {
        
        private static bool __initialized;
        
#line hidden
        
        
        [System.Diagnostics.DebuggerNonUserCode()]
        public global_asax() {
            // The flag flips to true on the first construction, and later instances skip the
            // assignment.
            if ((global_asax.__initialized == false)) {
                global_asax.__initialized = true;
            }
        }

        protected System.Web.Profile.DefaultProfile Profile {
            get {
                // A direct cast, so a profile of any other type throws InvalidCastException.
                return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }
    }
}
#pragma warning restore 1591
