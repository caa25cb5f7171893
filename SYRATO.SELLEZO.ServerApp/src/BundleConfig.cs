/*
 * Registers the site's script and style bundles with the ASP.NET optimization framework. There is
 * one large third-party script bundle, one shared application bundle, several single-file page
 * bundles and one stylesheet bundle. Views request them by virtual path, such as
 * "~/bundles/thirdParty". After adding them, the method clears every bundle's transforms, so
 * bundled output is served without minification.
 */
using System.Linq;
using System.Web.Optimization;

namespace SYRATO.SELLEZO.ServerApp_
{
    public class BundleConfig
    {
        public static void RegisterBundles(BundleCollection bundles)
        {
            bundles.Add(new ScriptBundle("~/bundles/thirdParty").Include(
                "~/Scripts/lodash.js",
                "~/Scripts/lockr.js",
                "~/Scripts/snackbar.js",
                "~/Scripts/bootstrap-switch.js",
                "~/Scripts/languages.js",
                "~/Scripts/bootbox.js",
                "~/Scripts/modernizr-*",
                "~/Scripts/bootstrap-treeview.js",
                "~/Scripts/selectize.js",
                "~/Scripts/bootstrap.js",
                "~/Scripts/bootstrap-dialog.js",
                "~/Scripts/respond.js",
                "~/Scripts/jquery-{version}.js",
                "~/Scripts/jquery-ui.js",
                "~/Scripts/jquery.fileupload.js",
                "~/Scripts/jquery.iframe-transport.js",
                "~/Scripts/jquery.dd.js",
                "~/Scripts/jquery.validate.js",
                "~/Scripts/jquery.validate.unobtrusive.js",
                "~/Scripts/jquery.validate.messages_de.js",
                "~/Scripts/jquery.validate.bootstrap.js",
                "~/Scripts/jquery.steps.js",
                "~/Scripts/moment-with-locales.js",
                "~/Scripts/DataTables/jquery.dataTables.js",
                "~/Scripts/DataTables/dataTables.bootstrap.js",
                "~/Scripts/DataTables/dataTables.buttons.js",
                "~/Scripts/DataTables/dataTables.select.js",
                "~/Scripts/DataTables/buttons.bootstrap.js",
                "~/Scripts/DataTables/buttons.print.js",
                "~/Scripts/DataTables/dataTables.rowGroup.js",
                "~/Scripts/DataTables/datetime-moment.js",
                "~/Scripts/jquery.signalR-{version}.js",
                "~/Scripts/material/*.js",
                "~/Scripts/jquery.toast.min.js",
                "~/Scripts/site.js",
                "~/Scripts/knockout-{version}.js",
                "~/Scripts/knockout-switch-case.js",
                "~/Scripts/Chart.js",
                "~/Scripts/chartjs-plugin-datalabels.js",
                "~/Service/smsService.js"));

            // Application scripts shared by the pages, kept apart from the third-party bundle so
            // each can be rendered on its own.
            bundles.Add(new ScriptBundle("~/bundles/SYRATO").Include(
                "~/Scripts/SYRATO/Classes/PromiseCompletionSource.js",
                "~/Scripts/SYRATO/clientNetworkOverview.js",
                "~/Scripts/SYRATO/site.js",
                "~/Scripts/SYRATO/SetupFreeFunctions.js",
                "~/Scripts/SYRATO/Classes/SetupManager.js"));
            
            // Each of the following bundles wraps one page-specific script, so only views that
            // render its path load that file.
            bundles.Add(new ScriptBundle("~/bundles/clientDetails").Include(
                "~/Scripts/SYRATO/clientDetails.js"));

            bundles.Add(new ScriptBundle("~/bundles/fileDetails")
               .Include("~/Scripts/SYRATO/fileDetails.js"));

            bundles.Add(new ScriptBundle("~/bundles/acceptanceProtocol")
                .Include("~/Scripts/acceptanceProtocol.js"));

            bundles.Add(new ScriptBundle("~/bundles/clientSelection")
                .Include("~/Scripts/SYRATO/selectClientsJs.js"));
            
            // The stylesheets are joined into one response, so rules in later files override
            // earlier ones of equal specificity.
            bundles.Add(new StyleBundle("~/Content/css").Include(
                "~/Content/bootstrap.css",
                "~/Content/bootstrap-dialog.css",
                "~/Content/bootstrap-treeview.css",
                "~/Content/bootstrap-switch.css",
                "~/Content/materialdesignicons.css",
                "~/Content/materialdesignicons.css.map",
                "~/Content/materialdesignicons.min.css",
                "~/Content/materialdesignicons.min.css.map",
                "~/Content/font-awesome.css",
                "~/Content/font-awesome-animation.css",
                "~/Content/DataTables/css/dataTables.bootstrap.css",
                "~/Content/DataTables/css/select.dataTables.css",
                "~/Content/DataTables/css/rowGroup.bootstrap.css",
                "~/Content/selectize.bootstrap3.css",
                "~/Content/snackbar.css",
                "~/Content/animate.css",
                "~/Content/site.css",
                "~/Content/flag-icon.css",
                "~/Content/dd.css"));

            // Walks BundleTable.Bundles rather than the bundles parameter, so the bundles added
            // above are changed only when the caller passes that same collection. Clearing
            // Transforms removes the default JsMinify or CssMinify step. Each bundle is then plain
            // concatenated files, and site.js, for example, keeps its comments and whitespace.
            foreach (var val in BundleTable.Bundles.Where(val => val is Bundle))
            {
                var bun = (Bundle) val;
                bun.Transforms.Clear();
            }
        }
    }
}
