/*
 * Renders a user wizard page with three blocks: a choice between two actions, a four-step flow
 * that creates a user from a template user, and a four-step flow that removes a user with a leave
 * date. Execute writes the static markup with WriteLiteral and the model-dependent parts with
 * Write. Those parts are a warning banner driven by TcsVersionAboveMinReq and one language-picker
 * item per active language. It then defines a "scripts" section whose jQuery code loads both user
 * tables from window.getUsersAction, switches step panels on button clicks, and posts serialized
 * forms to window.addWizardUserAction or window.deleteWizardUserAction. Values travel between
 * steps in hidden form inputs filled by table selection, and the check and summary panels read
 * them back from there.
 */
namespace ASP
{
    using System;
    using System.IO;
    using System.Web;
    using System.Web.Helpers;
    using System.Web.Mvc;
    using System.Web.Mvc.Ajax;
    using System.Web.Mvc.Html;
    using System.Web.Optimization;
    using System.Web.Routing;
    using SYRATO.SELLEZO.ServerApp_;
    using SYRATO.SELLEZO.SharedContracts_.DataContracts;

    #line 2 "..\..\Views\User\UserWizard.cshtml"
    using Microsoft.AspNet.Identity.Owin;

    #line default
    #line hidden

    #line 6 "..\..\Views\User\UserWizard.cshtml"
    using SYRATO.SELLEZO.ServerApp_.ViewModels;

    #line default
    #line hidden

    /// <summary>
    /// A class representing the <c>Views/User/UserWizard.cshtml</c> view within the ASP.NET MVC framework.
    /// This class provides functionality to handle the rendering of the user wizard view that is defined at
    /// the specified path.
    /// </summary>
    public class _Page_Views_User_UserWizard_cshtml : System.Web.Mvc.WebViewPage<SYRATO.SELLEZO.ServerApp_.ViewModels.UserWizardViewModel>
    {
        /// <summary>
        /// The executable method
        /// </summary>
        public override void Execute()
        {
#line 3 "..\..\Views\User\UserWizard.cshtml"
// Execute writes the page strictly in document order, so the literal markup and the Write calls
// must stay in the order the browser should receive them. WriteLiteral emits its text unencoded,
// while Write HTML-encodes its argument unless it is an IHtmlString, as Html.Raw and
// Html.AntiForgeryToken return.
WriteLiteral("\r\n\r\n\r\n");

#line 9 "..\..\Views\User\UserWizard.cshtml"
            // The page title is shown by the shared layout named below.
            ViewBag.Title = "Benutzer-Assistent";

    // Assigning Layout makes MVC render this view's output as the body of the shared layout, and
    // the layout also decides where the "scripts" section defined at the end of Execute is placed.
    // The view body runs before the layout, so ViewBag.Title is already set when the layout reads
    // it.
    Layout = "~/Views/Shared/_Layout.cshtml";

    
#line 11 "..\..\Views\User\UserWizard.cshtml"
  
    // This banner is written only when the installed TCS is below the minimum the wizard needs.
    // The page is still rendered below it.
    if (!Model.TcsVersionAboveMinReq)
    {

#line default
#line hidden
// The banner is a plain navbar-styled div without an id, so no script touches it. It only informs
// the user; the wizard below is rendered and usable in the same way whether or not it appears.
WriteLiteral("    <div");

WriteLiteral(" class=\"navbar-default navbar \"");

WriteLiteral(" style=\"background-color: coral; margin-bottom: 0px;\"");

WriteLiteral(">\r\n        <p");

WriteLiteral(" style=\"text-align:center;margin-top: 20px;margin-bottom: 20px;font-size: large;color:wh" +
"ite\"");

// The required version appears here only as fixed text. This page does no version comparison of
// its own, because the outcome arrives already decided as the boolean TcsVersionAboveMinReq.
WriteLiteral(">Achtung, um den Benutzer-Assistenten verwenden zu können, muss mindestens TCS in " +
"der Version 2.71.2404.01 installiert sein.</p>\r\n    </div>\r\n");

#line 16 "..\..\Views\User\UserWizard.cshtml"
    }

#line default
#line hidden
// Outer container holding three sibling blocks: the action choice, the delete flow and the create
// flow. Only the choice block is visible at first, because the two flow containers start with
// display: none.
WriteLiteral("    \r\n\r\n<div");

WriteLiteral(" class=\"container\"");

WriteLiteral(" style=\"background-color: whitesmoke; padding-top: 10px;\"");

WriteLiteral(">\r\n    <div");

// Choice screen. Both buttons hide this block and show one flow container, and no handler shows it
// again. The way back to the choice is a page reload, which the OK buttons of both success
// summaries perform.
WriteLiteral(" id=\"selectActionContainer\"");

WriteLiteral(">\r\n        <div");

WriteLiteral(" class=\"\"");

WriteLiteral(">\r\n            <button");

// Its click handler hides selectActionContainer and shows createUserContainer. The first create
// panel, newUserContainer, carries no display: none, so step 1 is what appears.
WriteLiteral(" id=\"createUserSelected\"");

WriteLiteral(" type=\"button\"");

WriteLiteral(" class=\"btn btn-primary\"");

WriteLiteral("><span");

WriteLiteral(" class=\"mdi mdi mdi-account-plus marginRight5\"");

WriteLiteral("></span>Neuen Benutzer anlegen</button>\r\n            <h3> Erstellen Sie einen neuen" +
" Benutzer und übernehmen für diesen die Voreinstellungen eines bereits vorhandenen B" +
"enutzerkontos.</h3>\r\n            <button");

// Its click handler shows deleteUserContainer. Inside it, deleteUsersPanelBody (user selection) is
// the only panel not hidden, even though leaveDateContainer comes first in the markup, so the
// delete flow opens on user selection.
WriteLiteral(" id=\"deleteUserSelected\"");

WriteLiteral(" type=\"button\"");

WriteLiteral(" class=\"btn btn-primary\"");

WriteLiteral("><span");

WriteLiteral(" class=\"mdi mdi mdi-account-minus marginRight5\"");

WriteLiteral("></span>Benutzer löschen</button>\r\n            <h3> Deaktivieren Sie das Konto eines" +
" Benutzers zum Austrittsdatum.</h3>\r\n        </div>\r\n    </div>\r\n\r\n    <div");

// Delete flow. The stepper header marks progress with the class syrato-view-stepper-step-active on
// dstep1 to dstep4, while the panels below are shown and hidden by separate calls. A change to the
// flow's steps therefore has to update both the header class and the panel visibility.
WriteLiteral(" id=\"deleteUserContainer\"");

WriteLiteral(" style=\"display: none\"");

WriteLiteral(">\r\n        <div");

WriteLiteral(" class=\"syrato-view-stepper\"");

WriteLiteral(">\r\n            <div");

WriteLiteral(" class=\"syrato-view-stepper-header\"");

WriteLiteral(">\r\n                <div");

WriteLiteral(" class=\"syrato-view-stepper-step syrato-view-stepper-step-active\"");

// The ids dstep1 to dstep4 belong to the delete flow and step1 to step4 to the create flow.
// Handlers address them only by id, so these ids must stay unique across both flows, which live on
// the same page.
WriteLiteral(" id=\"dstep1\"");

WriteLiteral(">\r\n                    <span");

WriteLiteral(" class=\"syrato-view-stepper-step-indicator\"");

WriteLiteral(">\r\n                        1\r\n                    </span>\r\n                    <di" +
"v");

WriteLiteral(" class=\"syrato-view-stepper-step-title translate\"");

WriteLiteral(">Benutzer wählen </div>\r\n                </div> <hr");

WriteLiteral(" class=\"syrato-view-stepper-line\"");

WriteLiteral(">\r\n                <div");

WriteLiteral(" class=\"syrato-view-stepper-step\"");

WriteLiteral(" id=\"dstep2\"");

WriteLiteral(">\r\n                    <span");

WriteLiteral(" class=\"syrato-view-stepper-step-indicator\"");

WriteLiteral(">\r\n                        2\r\n                    </span>\r\n                    <di" +
"v");

WriteLiteral(" class=\"syrato-view-stepper-step-title translate\"");

WriteLiteral(">Austrittsdatum wählen </div>\r\n                </div> <hr");

WriteLiteral(" class=\"syrato-view-stepper-line\"");

WriteLiteral(">\r\n                <div");

WriteLiteral(" class=\"syrato-view-stepper-step\"");

WriteLiteral(" id=\"dstep3\"");

WriteLiteral(">\r\n                    <span");

WriteLiteral(" class=\"syrato-view-stepper-step-indicator\"");

WriteLiteral(">\r\n                        3\r\n                    </span>\r\n                    <di" +
"v");

WriteLiteral(" class=\"syrato-view-stepper-step-title translate\"");

WriteLiteral(">Überprüfen </div>\r\n                </div> <hr");

WriteLiteral(" class=\"syrato-view-stepper-line\"");

WriteLiteral(">\r\n                <div");

WriteLiteral(" class=\"syrato-view-stepper-step\"");

WriteLiteral(" id=\"dstep4\"");

WriteLiteral(">\r\n                    <span");

WriteLiteral(" class=\"syrato-view-stepper-step-indicator\"");

WriteLiteral(">\r\n                        4\r\n                    </span>\r\n                    <di" +
"v");

WriteLiteral(" class=\"syrato-view-stepper-step-title translate\"");

WriteLiteral(">Zusammenfassung</div>\r\n                </div> <!---->\r\n            </div>\r\n       " +
"     <div");

WriteLiteral(" class=\"syrato-view-stepper-step-items\"");

WriteLiteral(">\r\n                <div");

WriteLiteral(" class=\"syrato-view-stepper-step-content\"");

// Leave-date panel, reached from user selection through dnext1. It contains deleteUserForm, so the
// form, including the hidden ids filled by the table selection, exists whichever panel is visible.
// serialize() reads inputs inside hidden panels too.
WriteLiteral(" id=\"leaveDateContainer\"");

// Each wizard step is a separate panel. Only the active one is visible, and the click handlers in
// the script toggle them by id.
WriteLiteral(" style=\"padding:15px; display:none\"");

WriteLiteral(">\r\n                    <div>\r\n                        <div");

WriteLiteral(" class=\"panel panel-default syrato-view-collapse-panel syrato-view-padding-bottom-5px\"");

WriteLiteral(">\r\n                            <div");

WriteLiteral(" class=\"panel-heading syrato-view-panel-border-bottom-none syrato-view-clickable-panel\"");

WriteLiteral(">\r\n                                <span");

WriteLiteral(" class=\"panel-title syrato-view-panel-title translate collapsible\"");

WriteLiteral(">\r\n                                    <div");

WriteLiteral(" class=\"syrato-view-panel-title-slot\"");

WriteLiteral(">\r\n                                        <div");

WriteLiteral(" class=\"fa fa-user syrato-jis-head-group-icon\"");

WriteLiteral("></div>\r\n                                        Austrittsdatum - Bitte erfassen S" +
"ie das Austrittsdatum des Benutzers\r\n                                    </div>\r\n            " +
"                        <div");

WriteLiteral(" class=\"syrato-view-panel-subtitle-slot subtitle-offset-50 notranslate\"");

WriteLiteral("></div>\r\n                                </span>\r\n                            </div>\r\n   " +
"                         <div");

WriteLiteral(" class=\"panel-collapse\"");

WriteLiteral(">\r\n                                <div");

WriteLiteral(" class=\"panel-body\"");

WriteLiteral(">\r\n                                    <div");

WriteLiteral(" class=\"syrato-view-form-input-group col-xs-12\"");

WriteLiteral(">\r\n                                        <div>\r\n                                        " +
"    <div");

WriteLiteral(" class=\"row\"");

WriteLiteral(">\r\n                                                <div>\r\n                                    " +
"                <form");

// This form is the single source for the delete request. Its validator runs on dnext1 and on
// finalDelete, and finalDelete serializes it and appends refUserId, refVcsUserId and refTcsUserId
// read from its own hidden inputs. display: contents drops the form's own box, so its children lay
// out as if placed directly in the row.
WriteLiteral(" id=\"deleteUserForm\"");

WriteLiteral(" style=\"margin-top: 10px; height: 605px; display: contents\"");

WriteLiteral(">\r\n");

WriteLiteral("                                                        ");

#line 112 "..\..\Views\User\UserWizard.cshtml"
                                                   // The token is rendered inside the form, so
                                                   // serialize() sends it with the delete request.
                                                   Write(Html.AntiForgeryToken());

#line default
#line hidden
WriteLiteral("\r\n                                                        <input");

WriteLiteral(" type=\"text\"");

// The same value is appended again as refUserId in finalDelete. The delete post therefore carries
// the user id twice, once as id and once as refUserId.
WriteLiteral(" id=\"deleteUserId\"");

// These hidden inputs are filled by the delete table's select handler. The server receives the
// user id under the field name "id".
WriteLiteral(" name=\"id\"");

WriteLiteral(" class=\"hidden\"");

WriteLiteral(" />\r\n                                                        <input");

WriteLiteral(" type=\"text\"");

// Holds "PreName, LastName" of the selected row. dnext2 copies it into deleteCheckName, and the
// success snackbar of finalDelete later reads the name back from deleteCheckName, not from this
// input.
WriteLiteral(" id=\"deleteRefUserFullName\"");

WriteLiteral(" name=\"deleteRefUserFullName\"");

WriteLiteral(" class=\"hidden\"");

WriteLiteral(" />\r\n                                                        <input");

WriteLiteral(" type=\"text\"");

// Posted as vcsid and appended again as refVcsUserId. After a successful delete, a value that is
// non-blank after trimming makes the "In VCS deaktiviert" line visible.
WriteLiteral(" id=\"deleteVcsUserId\"");

WriteLiteral(" name=\"vcsid\"");

WriteLiteral(" class=\"hidden\"");

WriteLiteral(" />\r\n                                                        <input");

WriteLiteral(" type=\"text\"");

// Posted as tcsid and appended again as refTcsUserId. The TCS line of the delete summary needs
// three things at once: this value non-blank, tcsExists true, and a leave date that new Date() can
// parse.
WriteLiteral(" id=\"deleteTcsUserId\"");

WriteLiteral(" name=\"tcsid\"");

WriteLiteral(" class=\"hidden\"");

WriteLiteral(" />\r\n                                                        <input");

WriteLiteral(" type=\"text\"");

// Username of the selected row, shown in the check step as deleteCheckUsername.
// deleteUserFormValidator sets ignore to an empty string, so hidden inputs are validated too, and
// deselect clears this field. With no row selected the required rule fails here and dnext1 does
// not advance.
WriteLiteral(" id=\"deleteRefUserName\"");

WriteLiteral(" name=\"deleteRefUserName\"");

WriteLiteral(" class=\"hidden\"");

WriteLiteral(" />\r\n\r\n                                                        <div");

WriteLiteral(" class=\"form-group\"");

WriteLiteral(">\r\n                                                            <label");

WriteLiteral(" for=\"prename\"");

WriteLiteral(">Austrittsdatum</label>\r\n                                                            " +
"<input");

WriteLiteral(" type=\"date\"");

WriteLiteral(" class=\"form-control\"");

// A date input yields either yyyy-mm-dd or an empty string. fillCheckDataUiDelete formats it once
// with moment as DD.MM.YYYY and writes that same string to checkLeave and checkLeaveSummary.
WriteLiteral(" id=\"dateOfLeave\"");

WriteLiteral(" name=\"dateOfLeave\"");

// The leave date is not part of the validator's rules. An empty value reaches the server, and the
// TCS summary line then stays hidden.
WriteLiteral(">\r\n                                                        </div>\r\n\r\n    " +
"                                                </form>\r\n\r\n               " +
"                                     <div");

WriteLiteral(" class=\"pull-left\"");

WriteLiteral(">\r\n                                                        <button");

// Returns from the leave-date panel to user selection and moves the active header class from
// dstep2 back to dstep1. The table selection and any date already entered are kept.
WriteLiteral(" id=\"dback1\"");

WriteLiteral(" type=\"button\"");

WriteLiteral(" class=\"btn btn-default\"");

WriteLiteral("><span");

WriteLiteral(" class=\"mdi mdi-arrow-left-bold  marginRight5\"");

WriteLiteral("></span>Zurück</button>\r\n                                                    </div>\r\n" +
"                                                    <div");

WriteLiteral(" class=\"pull-right\"");

WriteLiteral(">\r\n                                                        <button");

// Shows deleteConfirmBody, hides the leave-date panel and calls fillCheckDataUiDelete, which
// copies name, username and the formatted leave date into the check panel. No validation runs on
// this button.
WriteLiteral(" id=\"dnext2\"");

WriteLiteral(" type=\"button\"");

WriteLiteral(" class=\"btn btn-primary\"");

WriteLiteral("><span");

WriteLiteral(" class=\"mdi mdi-arrow-right-bold marginRight5\"");

WriteLiteral("></span>Weiter</button>\r\n    " +
"                                                </div>\r\n                     " +
"                           </div>\r\n                                            </di" +
"v>\r\n                                        </div>\r\n                             " +
"       </div>\r\n                                </div>\r\n                            </di" +
"v>\r\n                        </div>\r\n                    </div>\r\n                </div>\r\n" +
"                <div");

// User selection for deletion, visible as soon as the delete flow opens. The table inside is
// filled by DataTables at document ready, so the data loads while the choice screen is still
// shown, before any action is picked.
WriteLiteral(" class=\"syrato-view-stepper-step-content\"");

WriteLiteral(" style=\"padding:15px\"");

WriteLiteral(" id=\"deleteUsersPanelBody\"");

WriteLiteral(">\r\n                    <div>\r\n\r\n                        <div");

WriteLiteral(" class=\"row\"");

WriteLiteral(">\r\n                            <div");

WriteLiteral(" style=\"margin-top: 20px; height: 595px;\"");

WriteLiteral(">\r\n                                <h4>\r\n                           " +
"         Bitte wählen Sie den zu löschenden Benutzer aus.\r\n                           " +
"     </h4>\r\n                                <h4>Hinweis, der Zugriff auf das System wir" +
"d mit sofortiger Wirkung gelöscht und zugeordnete Lizenzen freigegeben.</h4>\r\n        " +
"                        <h4");

// Like every element with class tcs-required, this note is hidden once at document ready when
// tcsExists is false. No later code shows it again.
WriteLiteral(" class=\"tcs-required\"");

WriteLiteral("> In TCS wird der Austritt zum Austrittsdatum erfasst.</h4>\r\n            " +
"                    <div");

WriteLiteral(" class=\"table-responsive\"");

WriteLiteral(">\r\n                                    <table");

// Columns, single-row selection and row ids come from the DataTable call in the script. The
// element starts empty, and DataTables builds the header from the column titles and the rows from
// the loaded data.
WriteLiteral(" id=\"deleteUsersTable\"");

WriteLiteral(" class=\"table vertical-middle hand\"");

WriteLiteral(" style=\"width: 100%\"");

WriteLiteral("></table>\r\n                                </div>\r\n\r\n                       " +
"     </div>\r\n                            <div");

WriteLiteral(" class=\"pull-right\"");

WriteLiteral(" style=\"margin-top: 15px\"");

WriteLiteral(">\r\n                                <button");

// Leaves user selection only when deleteUserForm validates. The select handler enables this button
// and deselect disables it, but it starts enabled. Before the table has loaded or a row is chosen,
// it is the validator that keeps the flow on this step.
WriteLiteral(" id=\"dnext1\"");

WriteLiteral(" type=\"button\"");

WriteLiteral(" class=\"btn btn-primary\"");

WriteLiteral("><span");

WriteLiteral(" class=\"mdi mdi-arrow-right-bold marginRight5\"");

WriteLiteral("></span>Weiter</button>\r\n                            </div>\r\n                 " +
"       </div>\r\n                    </div>\r\n                </div>\r\n                " +
"<div");

WriteLiteral(" class=\"syrato-view-stepper-step-content\"");

WriteLiteral(" style=\"display: none; padding:15px\"");

// Check step of the delete flow. Its value divs are filled with .text(), so names and usernames
// are shown literally and never parsed as HTML.
WriteLiteral(" id=\"deleteConfirmBody\"");

WriteLiteral(">\r\n\r\n                    <div");

WriteLiteral(" class=\"panel panel-default syrato-view-collapse-panel syrato-view-padding-bottom-5px\"");

WriteLiteral(">\r\n                        <div");

WriteLiteral(" class=\"panel-heading syrato-view-panel-border-bottom-none syrato-view-clickable-panel\"");

WriteLiteral(">\r\n                            <span");

WriteLiteral(" class=\"panel-title syrato-view-panel-title translate collapsible\"");

WriteLiteral(">\r\n                                <div");

WriteLiteral(" class=\"syrato-view-panel-title-slot\"");

WriteLiteral(">\r\n                                    <div");

WriteLiteral(" class=\"fa fa-user syrato-jis-head-group-icon\"");

WriteLiteral("></div>\r\n                                    Bitte prüfen Sie Ihre Angaben.\r\n\r\n    " +
"                                Mit „Benutzer Löschen“ wird der Benutzer gelöscht.\r" +
"\n\r\n                                </div>\r\n                                <div" +
"");

WriteLiteral(" class=\"syrato-view-panel-subtitle-slot subtitle-offset-50 notranslate\"");

WriteLiteral("></div>\r\n                            </span>\r\n                        </div>\r\n         " +
"               <div");

WriteLiteral(" class=\"panel-collapse\"");

WriteLiteral(">\r\n                            <div");

WriteLiteral(" class=\"panel-body\"");

WriteLiteral(">\r\n                                <div");

WriteLiteral(" class=\"syrato-view-form-input-group col-xs-12\"");

WriteLiteral(">\r\n                                    <div");

WriteLiteral(" class=\"col-xs-4\"");

WriteLiteral(">\r\n                                        <label");

WriteLiteral(" class=\"syrato-view-form-input-group-label control-label translate\"");

WriteLiteral(">Name</label> <!---->\r\n                                    </div>\r\n                  " +
"                  <div");

WriteLiteral(" class=\"syrato-view-form-input-group-control col-xs-8\"");

WriteLiteral(">\r\n                                        <div");

// Filled by fillCheckDataUiDelete from deleteRefUserFullName. finalDelete builds its success
// snackbar from this text, which is always set at that point because finalDelete can only be
// clicked on this panel, reached through dnext2.
WriteLiteral(" id=\"deleteCheckName\"");

WriteLiteral(">\r\n                                        </div>\r\n                             " +
"       </div>\r\n                                </div>\r\n                      " +
"          <div");

WriteLiteral(" class=\"syrato-view-form-input-group col-xs-12\"");

WriteLiteral(">\r\n                                    <div");

WriteLiteral(" class=\"col-xs-4\"");

WriteLiteral(">\r\n                                        <label");

WriteLiteral(" class=\"syrato-view-form-input-group-label control-label translate\"");

WriteLiteral(">Benutzername</label> <!---->\r\n                                    </div>\r\n         " +
"                           <div");

WriteLiteral(" class=\"syrato-view-form-input-group-control col-xs-8\"");

WriteLiteral(">\r\n                                        <div");

WriteLiteral(" id=\"deleteCheckUsername\"");

WriteLiteral(">\r\n                                        </div>\r\n                   " +
"                 </div>\r\n                                </div>\r\n\r\n           " +
"                     <div");

WriteLiteral(" class=\"syrato-view-form-input-group col-xs-12\"");

WriteLiteral(">\r\n                                    <div");

WriteLiteral(" class=\"col-xs-4\"");

WriteLiteral(">\r\n                                        <label");

WriteLiteral(" class=\"syrato-view-form-input-group-label control-label translate\"");

WriteLiteral(">Austrittsdatum</label> <!---->\r\n                                    </div>\r\n        " +
"                            <div");

WriteLiteral(" class=\"syrato-view-form-input-group-control col-xs-8\"");

WriteLiteral(">\r\n                                        <div");

// Receives the same formatted string as checkLeaveSummary, so the check step and the success
// summary show the same leave date.
WriteLiteral(" id=\"checkLeave\"");

WriteLiteral(">\r\n                                        </div>\r\n                     " +
"               </div>\r\n                                </div>\r\n                     " +
"       </div>\r\n                        </div>\r\n                    </div>\r\n         " +
"           <div");

WriteLiteral(" class=\"row\"");

WriteLiteral(">\r\n\r\n                        <div");

// Shown by finalDelete only after the form validates, and hidden at the start of the done callback
// of the post. The fail callback opens an alert with the error text and leaves this indicator as
// it is.
WriteLiteral(" id=\"deleteUserAssistentWaitIndicator\"");

WriteLiteral(" class=\"waitIndicator panel panel-default\"");

WriteLiteral(" style=\"display: none;border: none;background-color: #f5f5f5; box-shadow: none\"");

WriteLiteral(">\r\n                            <span></span>\r\n                            <div");

WriteLiteral(" style=\"overflow-x: hidden\"");

WriteLiteral(">\r\n                                <div");

WriteLiteral(" class=\"loading5dots loading5dots-container\"");

WriteLiteral(" style=\"width: 50%; margin: 0 auto;\"");

WriteLiteral(">\r\n                                    <div></div>\r\n                                 " +
"   <div></div>\r\n                                    <div></div>\r\n                  " +
"                  <div></div>\r\n                                    <div></div>\r\n    " +
"                            </div>\r\n                            </div>\r\n                " +
"        </div>\r\n                        <div");

WriteLiteral(" class=\"pull-left\"");

WriteLiteral(">\r\n                            <button");

// Goes back from the check step to the leave date. finalDelete disables this button before
// posting, and no handler enables it again.
WriteLiteral(" id=\"dback2\"");

WriteLiteral(" type=\"button\"");

WriteLiteral(" class=\"btn btn-default\"");

WriteLiteral("><span");

WriteLiteral(" class=\"mdi mdi-arrow-left-bold  marginRight5\"");

WriteLiteral("></span>Zurück</button>\r\n                        </div>\r\n                      " +
"  <div");

WriteLiteral(" class=\"pull-right\"");

WriteLiteral(">\r\n                            <button");

// Posts the deletion. The header moves to dstep4 and the TCS and VCS summary lines are hidden
// before validation. Only a valid form leads to the request, after which this button and dback2
// stay disabled for the rest of the page's life, so one delete request is sent per page load.
WriteLiteral(" id=\"finalDelete\"");

WriteLiteral(" type=\"button\"");

WriteLiteral(" class=\"btn btn-primary\"");

WriteLiteral("><span");

WriteLiteral(" class=\"mdi mdi-arrow-right-bold marginRight5\"");

WriteLiteral("></span>Benutzer löschen</button>\r\n                        </div>\r\n          " +
"          </div>\r\n\r\n                </div>\r\n                <div");

WriteLiteral(" class=\"syrato-view-stepper-step-content\"");

WriteLiteral(" style=\"display: none;padding:15px\"");

// Shown only when the delete response has Success === true. Its OK button reloads the whole page,
// which returns the wizard to the action choice with freshly loaded tables.
WriteLiteral(" id=\"deleteSummaryContainer\"");

WriteLiteral(">\r\n                    <div");

WriteLiteral(" class=\"row\"");

WriteLiteral(">\r\n                        <div");

WriteLiteral(" style=\"height: 605px\"");

WriteLiteral(">\r\n                            <h4>Der Benutzer wurde</h4>\r\n                   " +
"         <h4>\r\n                                In SELLEZO gelöscht\r\n                " +
"            </h4>\r\n                            <h4");

// handlingDeleteSummaryContainer shows this when the posted VCS id is non-blank. A string of
// spaces counts as blank, so for example " " keeps it hidden.
WriteLiteral(" id=\"successDeletedInVcs\"");

WriteLiteral(" style=\"display: none;\"");

WriteLiteral(">In VCS deaktiviert</h4>\r\n                            <span");

// Showing this span does not reveal tcs-required children that were hidden at page load. The two
// never conflict, because the span is shown only when tcsExists is true, the one case in which
// those children were never hidden.
WriteLiteral(" id=\"successDeletedInTcs\"");

WriteLiteral(" style=\"display: none;\"");

WriteLiteral(">\r\n                                <h4");

WriteLiteral(" class=\"tcs-required\"");

WriteLiteral(">In TCS der Austritt zum</h4>\r\n                                <h4");

WriteLiteral(" class=\"tcs-required\"");

// Filled when dnext2 is clicked, not at success time. It therefore shows the date as it was at
// that click, and going back and changing the date updates it on the next dnext2.
WriteLiteral(" id=\"checkLeaveSummary\"");

WriteLiteral("></h4>\r\n                                <h4");

WriteLiteral(" class=\"tcs-required\"");

WriteLiteral(">erfasst</h4>\r\n                            </span>\r\n                            <ul");

WriteLiteral(" style=\"margin-top: 15px; font-size: larger; color: #005e9d\"");

WriteLiteral(">\r\n                                <li");

// Shown on every successful delete. When data.Object is defined, not null and has a positive
// length, the text becomes an error message built by string concatenation, so an array there is
// joined with plain commas: two items a and b give "a,b". The same text also appears as a
// snackbar.
WriteLiteral(" id=\"deleteSummary\"");

WriteLiteral(" style=\"list-style: none; display: none\"");

WriteLiteral(">\r\n\r\n                                </li>\r\n                            </ul>\r\n " +
"                       </div>\r\n                        <div");

WriteLiteral(" class=\"pull-right\"");

WriteLiteral(">\r\n                            <button");

WriteLiteral(" id=\"deletedConfirmOk\"");

WriteLiteral(" type=\"button\"");

WriteLiteral(" class=\"btn btn-primary\"");

WriteLiteral(">OK\r\n                            </button>\r\n                        </div>\r\n       " +
"             </div>\r\n                </div>\r\n\r\n                <div");

WriteLiteral(" class=\"syrato-view-stepper-step-content\"");

WriteLiteral(" style=\"display: none;padding:15px\"");

WriteLiteral(" id=\"deleteFailedSummaryContainer\"");

WriteLiteral(">\r\n                    <div");

WriteLiteral(" class=\"row\"");

WriteLiteral(">\r\n                        <div");

WriteLiteral(" style=\"height: 605px\"");

WriteLiteral(">\r\n                            <ul");

WriteLiteral(" style=\"margin-top: 15px; font-size: larger; color: red\"");

WriteLiteral(">\r\n                                <li");

// Shown when the delete response's Success is not strictly true. The server's ErrorMessage is
// appended after a space to the fixed text already in this item, so an ErrorMessage of X yields
// the fixed text followed by " X". The panel has no buttons.
WriteLiteral(" id=\"deleteFailedSummary\"");

WriteLiteral(" style=\"list-style: none;\"");

WriteLiteral(">\r\n                                    Fehler beim Löschen des Benutzers\r\n            " +
"                    </li>\r\n                            </ul>\r\n                        </" +
"div>\r\n                    </div>\r\n                </div>\r\n\r\n\r\n            </div>\r\n  " +
"      </div>\r\n    </div>\r\n\r\n    <div");

// Create flow: step 1 enters user data, step 2 picks a template user from usersTable, step 3 shows
// the values for checking, and step 4 reports the outcome. Unlike the delete flow, its first panel
// is also first in the markup.
WriteLiteral(" id=\"createUserContainer\"");

WriteLiteral(" style=\"display: none\"");

WriteLiteral(">\r\n        <div");

WriteLiteral(" class=\"syrato-view-stepper\"");

WriteLiteral(">\r\n            <div");

WriteLiteral(" class=\"syrato-view-stepper-header\"");

WriteLiteral(">\r\n                <div");

WriteLiteral(" class=\"syrato-view-stepper-step syrato-view-stepper-step-active\"");

WriteLiteral(" id=\"step1\"");

WriteLiteral(">\r\n                    <span");

WriteLiteral(" class=\"syrato-view-stepper-step-indicator\"");

WriteLiteral(">\r\n                        1\r\n                    </span>\r\n                    <di" +
"v");

WriteLiteral(" class=\"syrato-view-stepper-step-title translate\"");

WriteLiteral(">Benutzerdaten </div>\r\n                </div> <hr");

WriteLiteral(" class=\"syrato-view-stepper-line\"");

WriteLiteral(">\r\n                <div");

WriteLiteral(" class=\"syrato-view-stepper-step\"");

WriteLiteral(" id=\"step2\"");

WriteLiteral(">\r\n                    <span");

WriteLiteral(" class=\"syrato-view-stepper-step-indicator\"");

WriteLiteral(">\r\n                        2\r\n                    </span>\r\n                    <di" +
"v");

WriteLiteral(" class=\"syrato-view-stepper-step-title translate\"");

WriteLiteral(">Vorlage wählen </div>\r\n                </div> <hr");

WriteLiteral(" class=\"syrato-view-stepper-line\"");

WriteLiteral(">\r\n                <div");

WriteLiteral(" class=\"syrato-view-stepper-step\"");

WriteLiteral(" id=\"step3\"");

WriteLiteral(">\r\n                    <span");

WriteLiteral(" class=\"syrato-view-stepper-step-indicator\"");

WriteLiteral(">\r\n                        3\r\n                    </span>\r\n                    <di" +
"v");

WriteLiteral(" class=\"syrato-view-stepper-step-title translate\"");

WriteLiteral(">Überprüfen </div>\r\n                </div> <hr");

WriteLiteral(" class=\"syrato-view-stepper-line\"");

WriteLiteral(">\r\n                <div");

WriteLiteral(" class=\"syrato-view-stepper-step\"");

WriteLiteral(" id=\"step4\"");

WriteLiteral(">\r\n                    <span");

WriteLiteral(" class=\"syrato-view-stepper-step-indicator\"");

WriteLiteral(">\r\n                        4\r\n                    </span>\r\n                    <di" +
"v");

WriteLiteral(" class=\"syrato-view-stepper-step-title translate\"");

WriteLiteral(">Zusammenfassung</div>\r\n                </div> <!---->\r\n            </div>\r\n       " +
"     <div");

WriteLiteral(" class=\"syrato-view-stepper-step-items\"");

WriteLiteral(">\r\n                <div");

WriteLiteral(" class=\"syrato-view-stepper-step-content\"");

// Step 1 panel, visible as soon as the create flow opens. next1 hides it once userForm validates,
// and back1 shows it again without clearing any input.
WriteLiteral(" id=\"newUserContainer\"");

WriteLiteral(" style=\"padding:15px\"");

WriteLiteral(">\r\n                    <div>\r\n                        <div");

WriteLiteral(" class=\"panel panel-default syrato-view-collapse-panel syrato-view-padding-bottom-5px\"");

WriteLiteral(">\r\n                            <div");

WriteLiteral(" class=\"panel-heading syrato-view-panel-border-bottom-none syrato-view-clickable-panel\"");

WriteLiteral(">\r\n                                <span");

WriteLiteral(" class=\"panel-title syrato-view-panel-title translate collapsible\"");

WriteLiteral(">\r\n                                    <div");

WriteLiteral(" class=\"syrato-view-panel-title-slot\"");

WriteLiteral(">\r\n                                        <div");

WriteLiteral(" class=\"fa fa-user syrato-jis-head-group-icon\"");

WriteLiteral("></div>\r\n                                        Benutzerdaten - Bitte erfassen" +
" Sie die Daten des neuen Benutzers\r\n                                    </div>\r\n        " +
"                            <div");

WriteLiteral(" class=\"syrato-view-panel-subtitle-slot subtitle-offset-50 notranslate\"");

WriteLiteral("></div>\r\n                                </span>\r\n                            </div>" +
"\r\n                            <div");

WriteLiteral(" class=\"panel-collapse\"");

WriteLiteral(">\r\n                                <div");

WriteLiteral(" class=\"panel-body\"");

WriteLiteral(">\r\n                                    <div");

WriteLiteral(" class=\"syrato-view-form-input-group col-xs-12\"");

WriteLiteral(">\r\n                                        <div>\r\n                                        " +
"    <div");

WriteLiteral(" class=\"row\"");

WriteLiteral(">\r\n                                                <div>\r\n                                    " +
"                <form");

// finalSave takes every create value from one serialize() of this form, including fields in rows
// hidden by the tcs-required rule, because hiding a row does not remove its input.
// userFormValidator keeps the plugin's default ignore of :hidden, so inputs in hidden rows or
// panels are skipped. While step 1 is visible that makes next1 the effective check of the required
// fields.
WriteLiteral(" id=\"userForm\"");

WriteLiteral(" style=\"margin-top: 10px; height: 605px; display: contents\"");

WriteLiteral(">\r\n");

WriteLiteral("                                                        ");

#line 301 "..\..\Views\User\UserWizard.cshtml"
                                                   // Inside the form, so serialize() posts the
                                                   // antiforgery token with the create request.
                                                   Write(Html.AntiForgeryToken());

#line default
#line hidden
WriteLiteral("\r\n                                                        <input");

WriteLiteral(" type=\"text\"");

// The hidden fields take the template user's ids from the usersTable selection. They are posted as
// id, vcsid and tcsid, and again as refUserId, refVcsUserId and refTcsUserId.
WriteLiteral(" id=\"userId\"");

WriteLiteral(" name=\"id\"");

WriteLiteral(" class=\"hidden\"");

WriteLiteral(" />\r\n                                                        <input");

WriteLiteral(" type=\"text\"");

// Holds "PreName, LastName" of the template row. fillCheckDataUi shows it as checkRefUser, and it
// is posted as well under the name refUserName.
WriteLiteral(" id=\"refUserName\"");

WriteLiteral(" name=\"refUserName\"");

WriteLiteral(" class=\"hidden\"");

WriteLiteral(" />\r\n                                                        <input");

WriteLiteral(" type=\"text\"");

// The template user's VCS id. After a successful create, handlingCreateSummaryContainer uses this
// template value, not an id of the new user, to decide whether the VCS lines appear.
WriteLiteral(" id=\"vcsUserId\"");

WriteLiteral(" name=\"vcsid\"");

WriteLiteral(" class=\"hidden\"");

WriteLiteral(" />\r\n                                                        <input");

WriteLiteral(" type=\"text\"");

// The template user's TCS id. The "Als Mitarbeiter in TCS" line needs it non-blank and tcsExists
// true. Both this and the VCS id decide which hint line follows.
WriteLiteral(" id=\"tcsUserId\"");

WriteLiteral(" name=\"tcsid\"");

WriteLiteral(" class=\"hidden\"");

WriteLiteral(" />\r\n                                                        <div");

WriteLiteral(" class=\"form-group\"");

WriteLiteral(">\r\n                                                            <label");

WriteLiteral(" for=\"username\"");

WriteLiteral(">Benutzername</label>\r\n                                                         " +
"   <input");

WriteLiteral(" type=\"text\"");

WriteLiteral(" class=\"form-control\"");

// Required by userFormValidator. When next1 finds the form invalid, it scrolls here whichever
// field actually failed, stopping 20 px above this field's top.
WriteLiteral(" id=\"username\"");

WriteLiteral(" name=\"username\"");

WriteLiteral(" autocomplete=\"username\"");

WriteLiteral(">\r\n                                                        </div>\r\n               " +
"                                         <div");

WriteLiteral(" class=\"form-group\"");

WriteLiteral(" id=\"passwordFormGroup\"");

WriteLiteral(">\r\n                                                            <label");

WriteLiteral(" for=\"password\"");

WriteLiteral(">Passwort</label>\r\n                                                            <input");

WriteLiteral(" type=\"password\"");

WriteLiteral(" class=\"form-control\"");

// Required by the validator. It is posted with the serialized form but is not copied into the
// check panel, so the check step never displays it.
WriteLiteral(" id=\"password\"");

WriteLiteral(" name=\"password\"");

WriteLiteral(" autocomplete=\"new-password\"");

WriteLiteral(">\r\n                                                        </div>\r\n" +
"\r\n                                                        <div");

WriteLiteral(" class=\"form-group\"");

WriteLiteral(">\r\n                                                            <label");

WriteLiteral(" for=\"salutation\"");

WriteLiteral(">Anrede</label>\r\n                                                            <selec" +
"t");

WriteLiteral(" class=\"form-control\"");

// The chosen value, Herr or Frau, is posted but not shown in the check step. In both user tables
// the salutation column renders these two values as male and female icons and any other value as
// an empty cell.
WriteLiteral(" id=\"salutation\"");

WriteLiteral(" name=\"salutation\"");

WriteLiteral(">\r\n                                                                <option");

// A disabled option is never submitted. While it is selected, the salutation has no value and the
// required rule fails.
WriteLiteral(" name=\"Bitte wählen\"");

WriteLiteral(" value=\"Bitte wählen\"");

WriteLiteral(" disabled selected>Bitte wählen</option>\r\n                                          " +
"      <option");

WriteLiteral(" name=\"Herr\"");

WriteLiteral(" value=\"Herr\"");

WriteLiteral(">Herr</option>\r\n                                                                <option");

WriteLiteral(" name=\"Frau\"");

WriteLiteral(" value=\"Frau\"");

WriteLiteral(">Frau</option>\r\n                                                            </select>\r\n " +
"                                                       </div>\r\n                       " +
"                                 <div");

WriteLiteral(" class=\"form-group\"");

WriteLiteral(">\r\n                                                            <label");

WriteLiteral(" for=\"lastname\"");

WriteLiteral(">Nachname</label>\r\n                                                            <inpu" +
"t");

WriteLiteral(" type=\"text\"");

WriteLiteral(" class=\"form-control\"");

// Required. Besides the check step, the success snackbar reads this value and prename from the
// inputs once the create request succeeds, joined as "lastname, prename" before the success text.
WriteLiteral(" id=\"lastname\"");

WriteLiteral(" name=\"lastname\"");

WriteLiteral(">\r\n                                                        </div>\r\n                 " +
"                                       <div");

WriteLiteral(" class=\"form-group\"");

WriteLiteral(">\r\n                                                            <label");

WriteLiteral(" for=\"prename\"");

WriteLiteral(">Vorname</label>\r\n                                                            <inp" +
"ut");

WriteLiteral(" type=\"text\"");

WriteLiteral(" class=\"form-control\"");

// Required, and copied to checkPrename by fillCheckDataUi when next2 is clicked. A later edit only
// reaches the check panel after next2 is clicked again.
WriteLiteral(" id=\"prename\"");

WriteLiteral(" name=\"prename\"");

WriteLiteral(">\r\n                                                        </div>\r\n" +
"                                                        <div");

WriteLiteral(" class=\"form-group tcs-required\"");

WriteLiteral(">\r\n                                                            <label");

WriteLiteral(" for=\"prename\"");

WriteLiteral(">Straße</label>\r\n                                                            <inp" +
"ut");

WriteLiteral(" type=\"text\"");

WriteLiteral(" class=\"form-control\"");

// Like the other tcs-required rows, this field has no validation rule. When TCS is absent it is
// hidden but still posted, normally empty.
WriteLiteral(" id=\"street\"");

WriteLiteral(" name=\"street\"");

WriteLiteral(">\r\n                                                        </div>\r\n               " +
"                                         <div");

WriteLiteral(" class=\"form-group tcs-required\"");

WriteLiteral(">\r\n                                                            <label");

WriteLiteral(" for=\"prename\"");

WriteLiteral(">PLZ</label>\r\n                                                            <input");

WriteLiteral(" type=\"text\"");

WriteLiteral(" class=\"form-control\"");

// Element id and posted name differ for several fields: plz posts as postalCode, ort as city and
// tel as telephone. The script reads these fields by id, while the server receives them by name,
// so a rename must keep both in step.
WriteLiteral(" id=\"plz\"");

WriteLiteral(" name=\"postalCode\"");

WriteLiteral(">\r\n                                                        </div>\r\n                 " +
"                                       <div");

WriteLiteral(" class=\"form-group tcs-required\"");

WriteLiteral(">\r\n                                                            <label");

WriteLiteral(" for=\"prename\"");

WriteLiteral(">Ort</label>\r\n                                                            <input");

WriteLiteral(" type=\"text\"");

WriteLiteral(" class=\"form-control\"");

WriteLiteral(" id=\"ort\"");

WriteLiteral(" name=\"city\"");

WriteLiteral(">\r\n                                                        </div>\r\n                 " +
"                                       <div");

WriteLiteral(" class=\"form-group tcs-required\"");

WriteLiteral(">\r\n                                                            <label");

WriteLiteral(" for=\"prename\"");

WriteLiteral(">Tel</label>\r\n                                                            <input" +
"");

WriteLiteral(" type=\"text\"");

WriteLiteral(" class=\"form-control\"");

WriteLiteral(" id=\"tel\"");

WriteLiteral(" name=\"telephone\"");

WriteLiteral(">\r\n                                                        </div>\r\n          " +
"                                              <div");

WriteLiteral(" class=\"form-group tcs-required\"");

WriteLiteral(">\r\n                                                            <label");

WriteLiteral(" for=\"prename\"");

WriteLiteral(">E-Mail</label>\r\n                                                            <inpu" +
"t");

WriteLiteral(" type=\"text\"");

WriteLiteral(" class=\"form-control\"");

// Plain text input with no format rule. Whatever is typed is posted and copied unchanged to
// checkMail.
WriteLiteral(" id=\"mail\"");

WriteLiteral(" name=\"mail\"");

WriteLiteral(">\r\n                                                        </div>\r\n                 " +
"                                       <div");

WriteLiteral(" class=\"form-group tcs-required\"");

WriteLiteral(">\r\n                                                            <label");

WriteLiteral(" for=\"prename\"");

WriteLiteral(">Geburtsdatum</label>\r\n                                                            <" +
"input");

WriteLiteral(" type=\"date\"");

WriteLiteral(" class=\"form-control\"");

// fillCheckDataUi formats this yyyy-mm-dd value with moment to DD.MM.YYYY for checkBirth, the same
// conversion used for the entry and leave dates.
WriteLiteral(" id=\"dateOfBirth\"");

WriteLiteral(" name=\"dateOfBirth\"");

WriteLiteral(">\r\n                                                        </div>\r\n               " +
"                                         <div");

WriteLiteral(" class=\"form-group\"");

WriteLiteral(">\r\n                                                            <label");

WriteLiteral(" for=\"prename\"");

WriteLiteral(">Eintrittsdatum</label>\r\n                                                            <" +
"input");

WriteLiteral(" type=\"date\"");

WriteLiteral(" class=\"form-control\"");

// Not required, but it starts filled, so checkEntry shows a date unless the user clears the field.
WriteLiteral(" id=\"dateOfEntry\"");

// The script sets this field to today's date at page load.
WriteLiteral(" name=\"dateOfEntry\"");

WriteLiteral(">\r\n                                                        </div>\r\n\r\n   " +
"                                                     <input");

// Filled with the active language's Shortcut only when "Benutzer anlegen" is clicked. Until then
// the required userLanguage rule has nothing to check.
WriteLiteral(" type=\"hidden\"");

WriteLiteral(" class=\"form-control\"");

// finalSave reads the data-value of the first element with class activeLanguage. Only list items
// ever get that class, because the copy placed in the title is cloned before the class is added to
// the originals.
WriteLiteral(" id=\"userLanguageHiddenField\"");

WriteLiteral(" name=\"userLanguage\"");

WriteLiteral(" />\r\n                                                        <div");

WriteLiteral(" class=\"dropdown marginBottom30\"");

WriteLiteral(">\r\n                                                            <label");

WriteLiteral(" for=\"userLanguage_msdd\"");

WriteLiteral(">Sprache</label>\r\n                                                            <div");

WriteLiteral(" class=\"dd ddcommon borderRadiusBtm dropdown-toggle\"");

WriteLiteral(" data-toggle=\"dropdown\"");

// Visible face of the language picker. Bootstrap's data-toggle opens the list below it, and its
// title span is replaced by a copy of the chosen item whenever a language is activated.
WriteLiteral(" id=\"userLanguage_msdd\"");

WriteLiteral(" tabindex=\"0\"");

WriteLiteral(" style=\"width: 550px; border: solid 1px #ececec; height: 32px; background-color: w" +
"hite;\"");

WriteLiteral(">\r\n                                                                <div");

WriteLiteral(" class=\"ddTitle borderRadiusTp\"");

WriteLiteral(" style=\"height: 32px;\"");

WriteLiteral(">\r\n                                                                    <span");

WriteLiteral(" class=\"ddArrow\"");

WriteLiteral("></span>\r\n                                                                    <span");

WriteLiteral(" class=\"ddTitleText \"");

// Emptied and refilled on every language activation. usersTable's deselect handler sets its text
// colour to black, and nothing else in the script changes that colour.
WriteLiteral(" id=\"userLanguage_title\"");

WriteLiteral(">\r\n                                                                        <span");

WriteLiteral(" class=\"ddlabel\"");

WriteLiteral("></span><span");

WriteLiteral(" class=\"description\"");

WriteLiteral(" style=\"display: none;\"");

WriteLiteral("></span>\r\n                                                                    </span" +
">\r\n                                                                </div>\r\n                " +
"                                                <input");

WriteLiteral(" id=\"userLanguage_titleText\"");

WriteLiteral(" type=\"text\"");

WriteLiteral(" autocomplete=\"off\"");

WriteLiteral(" class=\"text shadow borderRadius\"");

WriteLiteral(" style=\"display: none;\"");

WriteLiteral(">\r\n                                                            </div>\r\n           " +
"                                                 <ul");

// The click handler is delegated from this list to its li items, so it covers every item rendered
// by the loop below. Each click passes the item's data-value to activateElementInLanguageDropdown.
WriteLiteral(" class=\"dropdown-menu dropdownOnHover dropdownPadding\"");

// Same name as the hidden field, but a ul is not a form control, so only the hidden field is
// posted.
WriteLiteral(" id=\"userLanguage\"");

WriteLiteral(" name=\"userLanguage\"");

WriteLiteral(" style=\"width: 550px; border: solid 1px #ececec; overflow-y: scroll; max-height: 1" +
"40px; \"");

WriteLiteral(">\r\n");

#line 487 "..\..\Views\User\UserWizard.cshtml"
                                                                 // One item per active language. data-value carries
                                                                 // the Shortcut that the script matches against and
                                                                 // copies into the hidden field.
                                                                 foreach (var language in Model.LanguageControllerIndexViewModel.ActiveLanguages)
                                                                {

#line default
#line hidden
// One item per entry of ActiveLanguages, in the order the model supplies. At document ready the
// picker is activated with no code, which matches no item, so the fallback to 'de' applies. With
// no 'de' item either, nothing is active and the hidden language field is posted empty.
WriteLiteral("    <li");

WriteLiteral(" data-value=\"");

#line 488 "..\..\Views\User\UserWizard.cshtml"
                                        // Write HTML-encodes the Shortcut inside the attribute,
                                        // and the browser decodes it again, so attr('data-value')
                                        // returns the Shortcut as stored. The lookup in
                                        // activateElementInLanguageDropdown compares against this
                                        // exact value.
                                        Write(language.Shortcut);

#line default
#line hidden
WriteLiteral("\"");

WriteLiteral(" class=\"noDot\"");

WriteLiteral(">\r\n                                                                        <label");

WriteLiteral(" style=\"font-weight: normal;\"");

WriteLiteral(">\r\n                                                                            <span");

WriteLiteral(" class=\"userLanguageFlagMargin userLanguageFlagBorder flagIconContainer\"");

// The SVG markup from language.SvgIcon is embedded as a data URI in the inline style.
// WriteAttribute HTML-encodes the dynamic part.
WriteAttribute("style", Tuple.Create(" style=\"", 25481), Tuple.Create("\"", 25550)
, Tuple.Create(Tuple.Create("", 25489), Tuple.Create("background-image:", 25489), true)
, Tuple.Create(Tuple.Create(" ", 25506), Tuple.Create("url(\'data:image/svg+xml,", 25507), true)
            
#line 489 "..\..\Views\User\UserWizard.cshtml"
, Tuple.Create(Tuple.Create("", 25531), Tuple.Create<System.Object, System.Int32>(language.SvgIcon
            
#line default
#line hidden
, 25531), false)
, Tuple.Create(Tuple.Create("", 25548), Tuple.Create("\')", 25548), true)
);
WriteLiteral("></span> ");

#line 489 "..\..\Views\User\UserWizard.cshtml"
                                                                                                                       // Name and NativeName are HTML-encoded by Write, so
                                                                                                                       // the label shows them literally as "Name
                                                                                                                       // (NativeName)". A copy of this whole label becomes
                                                                                                                       // the picker title when the item is activated.
                                                                                                                       Write(language.Name);

#line default
#line hidden
WriteLiteral(" (");

#line 489 "..\..\Views\User\UserWizard.cshtml"
                                                                                                                                     Write(language.NativeName);

#line default
#line hidden
WriteLiteral(")\r\n                                                                        </label>\r" +
"\n                                                                    </li>\r\n");

#line 492 "..\..\Views\User\UserWizard.cshtml"
                                                                }

#line default
#line hidden
WriteLiteral("                                                            </ul>\r\n            " +
"                                            </div>\r\n\r\n\r\n                              " +
"                      </form>\r\n                                                    <d" +
"iv");

WriteLiteral(" class=\"pull-right\"");

WriteLiteral(">\r\n                                                        <button");

// Only this step validates the create form while its inputs are visible. If any required field
// fails, the page scrolls to the username field and stays on step 1. Otherwise the template table
// is shown and the header class moves from step1 to step2.
WriteLiteral(" id=\"next1\"");

WriteLiteral(" type=\"button\"");

WriteLiteral(" class=\"btn btn-primary\"");

WriteLiteral("><span");

WriteLiteral(" class=\"mdi mdi-arrow-right-bold marginRight5\"");

WriteLiteral("></span>Weiter</button>\r\n    " +
"                                                </div>\r\n                     " +
"                           </div>\r\n                                            </di" +
"v>\r\n                                        </div>\r\n                             " +
"       </div>\r\n                                </div>\r\n                            </di" +
"v>\r\n                        </div>\r\n                    </div>\r\n                </div>\r\n" +
"                <div");

WriteLiteral(" class=\"syrato-view-stepper-step-content\"");

WriteLiteral(" style=\"display: none; padding:15px\"");

// Template selection. The row selected when next2 is clicked supplies the reference ids. next2
// does not check for a selection, so with none the ref fields stay empty and checkRefUser shows
// nothing.
WriteLiteral(" id=\"usersPanelBody\"");

WriteLiteral(">\r\n                    <div>\r\n\r\n                        <div");

WriteLiteral(" class=\"row\"");

WriteLiteral(">\r\n                            <div");

WriteLiteral(" style=\"margin-top: 20px; height: 595px;\"");

WriteLiteral(">\r\n                                <h4>\r\n                           " +
"         Vorlage wählen - Bitte wählen Sie einen vorhandenen Benutzer als Vorlage aus,\r\n " +
"                                   die Einstellungen werden von diesem als Vorgabe für " +
"den Neuen übernommen.\r\n                                </h4>\r\n                       " +
"         <div");

WriteLiteral(" class=\"table-responsive\"");

WriteLiteral(">\r\n                                    <table");

// Filled by its own request to window.getUsersAction, separate from the delete table's request.
// Because serverSide is not set, DataTables sorts, searches and pages the whole returned list in
// the browser.
WriteLiteral(" id=\"usersTable\"");

WriteLiteral(" class=\"table vertical-middle hand\"");

WriteLiteral(" style=\"width: 100%\"");

WriteLiteral("></table>\r\n                                </div>\r\n\r\n                       " +
"     </div>\r\n                            <div");

WriteLiteral(" class=\"pull-left\"");

WriteLiteral(">\r\n                                <button");

// Returns to step 1 without clearing the table selection or any typed data, and moves the header
// class from step2 back to step1.
WriteLiteral(" id=\"back1\"");

WriteLiteral(" type=\"button\"");

WriteLiteral(" class=\"btn btn-default\"");

WriteLiteral("><span");

WriteLiteral(" class=\"mdi mdi-arrow-left-bold  marginRight5\"");

WriteLiteral("></span>Zurück</button>\r\n                            </div>\r\n                 " +
"           <div");

WriteLiteral(" class=\"pull-right\"");

WriteLiteral(">\r\n                                <button");

// Moves to the check step and calls fillCheckDataUi, which copies the form values as they are at
// this click. Edits made after going back appear only when next2 is clicked again.
WriteLiteral(" id=\"next2\"");

WriteLiteral(" type=\"button\"");

WriteLiteral(" class=\"btn btn-primary\"");

WriteLiteral("><span");

WriteLiteral(" class=\"mdi mdi-arrow-right-bold marginRight5\"");

WriteLiteral("></span>Weiter</button>\r\n                            </div>\r\n                 " +
"       </div>\r\n                    </div>\r\n                </div>\r\n                " +
"<div");

WriteLiteral(" class=\"syrato-view-stepper-step-content\"");

WriteLiteral(" style=\"display: none; padding:15px\"");

// Check panel of the create flow. Its value divs are filled with .text(), so typed values are
// shown literally and never parsed as HTML.
WriteLiteral(" id=\"confirmBody\"");

WriteLiteral(">\r\n\r\n                    <div");

WriteLiteral(" class=\"panel panel-default syrato-view-collapse-panel syrato-view-padding-bottom-5px\"");

WriteLiteral(">\r\n                        <div");

WriteLiteral(" class=\"panel-heading syrato-view-panel-border-bottom-none syrato-view-clickable-panel\"");

WriteLiteral(">\r\n                            <span");

WriteLiteral(" class=\"panel-title syrato-view-panel-title translate collapsible\"");

WriteLiteral(">\r\n                                <div");

WriteLiteral(" class=\"syrato-view-panel-title-slot\"");

WriteLiteral(">\r\n                                    <div");

WriteLiteral(" class=\"fa fa-user syrato-jis-head-group-icon\"");

WriteLiteral("></div>\r\n                                    Bitte prüfen Sie Ihre Angaben.\r\n\r\n    " +
"                                Mit „Benutzer Anlegen“ wird der neue Benutzer ange" +
"legt.\r\n\r\n                                </div>\r\n                                <div" +
"");

WriteLiteral(" class=\"syrato-view-panel-subtitle-slot subtitle-offset-50 notranslate\"");

WriteLiteral("></div>\r\n                            </span>\r\n                        </div>\r\n         " +
"               <div");

WriteLiteral(" class=\"panel-collapse\"");

WriteLiteral(">\r\n                            <div");

WriteLiteral(" class=\"panel-body\"");

WriteLiteral(">\r\n                                <div");

WriteLiteral(" class=\"syrato-view-form-input-group col-xs-12\"");

WriteLiteral(">\r\n                                    <div");

WriteLiteral(" class=\"col-xs-4\"");

WriteLiteral(">\r\n                                        <label");

WriteLiteral(" class=\"syrato-view-form-input-group-label control-label translate\"");

WriteLiteral(">Vorname</label> <!---->\r\n                                    </div>\r\n              " +
"                      <div");

WriteLiteral(" class=\"syrato-view-form-input-group-control col-xs-8\"");

WriteLiteral(">\r\n                                        <div");

WriteLiteral(" id=\"checkPrename\"");

WriteLiteral(">\r\n                                        </div>\r\n                           " +
"         </div>\r\n                                </div>\r\n            " +
"                    <div");

WriteLiteral(" class=\"syrato-view-form-input-group col-xs-12\"");

WriteLiteral(">\r\n                                    <div");

WriteLiteral(" class=\"col-xs-4\"");

WriteLiteral(">\r\n                                        <label");

WriteLiteral(" class=\"syrato-view-form-input-group-label control-label translate\"");

WriteLiteral(">Nachname</label> <!---->\r\n                                    </div>\r\n                " +
"                    <div");

WriteLiteral(" class=\"syrato-view-form-input-group-control col-xs-8\"");

WriteLiteral(">\r\n                                        <div");

WriteLiteral(" id=\"checkLastname\"");

WriteLiteral(">\r\n                                        </div>\r\n                           " +
"         </div>\r\n                                </div>\r\n                    " +
"            <div");

WriteLiteral(" class=\"syrato-view-form-input-group col-xs-12\"");

WriteLiteral(">\r\n                                    <div");

WriteLiteral(" class=\"col-xs-4\"");

WriteLiteral(">\r\n                                        <label");

WriteLiteral(" class=\"syrato-view-form-input-group-label control-label translate\"");

WriteLiteral(">Benutzername</label> <!---->\r\n                                    </div>\r\n         " +
"                           <div");

WriteLiteral(" class=\"syrato-view-form-input-group-control col-xs-8\"");

WriteLiteral(">\r\n                                        <div");

WriteLiteral(" id=\"checkUsername\"");

WriteLiteral(">\r\n                                        </div>\r\n                   " +
"                 </div>\r\n                                </div>\r\n                  " +
"              <div");

WriteLiteral(" class=\"syrato-view-form-input-group col-xs-12 tcs-required\"");

WriteLiteral(">\r\n                                    <div");

WriteLiteral(" class=\"col-xs-4\"");

WriteLiteral(">\r\n                                        <label");

WriteLiteral(" class=\"syrato-view-form-input-group-label control-label translate\"");

WriteLiteral(">Geburtsdatum</label> <!---->\r\n                                    </div>\r\n          " +
"                          <div");

WriteLiteral(" class=\"syrato-view-form-input-group-control col-xs-8\"");

WriteLiteral(">\r\n                                        <div");

WriteLiteral(" id=\"checkBirth\"");

WriteLiteral(">\r\n                                        </div>\r\n                           " +
"         </div>\r\n                                </div>\r\n                    " +
"            <div");

WriteLiteral(" class=\"syrato-view-form-input-group col-xs-12\"");

WriteLiteral(">\r\n                                    <div");

WriteLiteral(" class=\"col-xs-4\"");

WriteLiteral(">\r\n                                        <label");

WriteLiteral(" class=\"syrato-view-form-input-group-label control-label translate\"");

WriteLiteral(">Eintrittsdatum</label> <!---->\r\n                                    </div>\r\n           " +
"                         <div");

WriteLiteral(" class=\"syrato-view-form-input-group-control col-xs-8\"");

WriteLiteral(">\r\n                                        <div");

WriteLiteral(" id=\"checkEntry\"");

WriteLiteral(">\r\n                                        </div>\r\n                           " +
"         </div>\r\n                                </div>\r\n                    " +
"            <div");

WriteLiteral(" class=\"syrato-view-form-input-group col-xs-12 tcs-required\"");

WriteLiteral(">\r\n                                    <div");

WriteLiteral(" class=\"col-xs-4\"");

WriteLiteral(">\r\n                                        <label");

WriteLiteral(" class=\"syrato-view-form-input-group-label control-label translate\"");

WriteLiteral(">Plz</label> <!---->\r\n                                    </div>\r\n                      " +
"              <div");

WriteLiteral(" class=\"syrato-view-form-input-group-control col-xs-8\"");

WriteLiteral(">\r\n                                        <div");

WriteLiteral(" id=\"checkPlz\"");

WriteLiteral(">\r\n                                        </div>\r\n                           " +
"         </div>\r\n                                </div>\r\n                    " +
"            <div");

WriteLiteral(" class=\"syrato-view-form-input-group col-xs-12 tcs-required\"");

WriteLiteral(">\r\n                                    <div");

WriteLiteral(" class=\"col-xs-4\"");

WriteLiteral(">\r\n                                        <label");

WriteLiteral(" class=\"syrato-view-form-input-group-label control-label translate\"");

WriteLiteral(">Ort</label> <!---->\r\n                                    </div>\r\n                   " +
"                 <div");

WriteLiteral(" class=\"syrato-view-form-input-group-control col-xs-8\"");

WriteLiteral(">\r\n                                        <div");

WriteLiteral(" id=\"checkOrt\"");

WriteLiteral(">\r\n                                        </div>\r\n                           " +
"         </div>\r\n                                </div>\r\n                    " +
"            <div");

WriteLiteral(" class=\"syrato-view-form-input-group col-xs-12 tcs-required\"");

WriteLiteral(">\r\n                                    <div");

WriteLiteral(" class=\"col-xs-4\"");

WriteLiteral(">\r\n                                        <label");

WriteLiteral(" class=\"syrato-view-form-input-group-label control-label translate\"");

WriteLiteral(">Straße</label> <!---->\r\n                                    </div>\r\n                 " +
"                   <div");

WriteLiteral(" class=\"syrato-view-form-input-group-control col-xs-8\"");

WriteLiteral(">\r\n                                        <div");

WriteLiteral(" id=\"checkStreet\"");

WriteLiteral(">\r\n                                        </div>\r\n                           " +
"         </div>\r\n                                </div>\r\n                    " +
"            <div");

WriteLiteral(" class=\"syrato-view-form-input-group col-xs-12 tcs-required\"");

WriteLiteral(">\r\n                                    <div");

WriteLiteral(" class=\"col-xs-4\"");

WriteLiteral(">\r\n                                        <label");

WriteLiteral(" class=\"syrato-view-form-input-group-label control-label translate\"");

WriteLiteral(">Tel.</label> <!---->\r\n                                    </div>\r\n                     " +
"               <div");

WriteLiteral(" class=\"syrato-view-form-input-group-control col-xs-8\"");

WriteLiteral(">\r\n                                        <div");

WriteLiteral(" id=\"checkTel\"");

WriteLiteral(">\r\n                                        </div>\r\n                           " +
"         </div>\r\n                                </div>\r\n                    " +
"            <div");

WriteLiteral(" class=\"syrato-view-form-input-group col-xs-12 tcs-required\"");

WriteLiteral(">\r\n                                    <div");

WriteLiteral(" class=\"col-xs-4\"");

WriteLiteral(">\r\n                                        <label");

WriteLiteral(" class=\"syrato-view-form-input-group-label control-label translate\"");

WriteLiteral(">E-Mail</label> <!---->\r\n                                    </div>\r\n                 " +
"                   <div");

WriteLiteral(" class=\"syrato-view-form-input-group-control col-xs-8\"");

WriteLiteral(">\r\n                                        <div");

WriteLiteral(" id=\"checkMail\"");

WriteLiteral(">\r\n                                        </div>\r\n                           " +
"         </div>\r\n                                </div>\r\n                    " +
"            <div");

WriteLiteral(" class=\"syrato-view-form-input-group col-xs-12\"");

WriteLiteral(">\r\n                                    <div");

WriteLiteral(" class=\"col-xs-4\"");

WriteLiteral(">\r\n                                        <label");

WriteLiteral(" class=\"syrato-view-form-input-group-label control-label translate\"");

WriteLiteral(">Vorlage Benutzer</label> <!---->\r\n                                    </div>\r\n     " +
"                               <div");

WriteLiteral(" class=\"syrato-view-form-input-group-control col-xs-8\"");

WriteLiteral(">\r\n                                        <div");

WriteLiteral(" id=\"checkRefUser\"");

WriteLiteral(">\r\n                                        </div>\r\n                           " +
"         </div>\r\n                                </div>\r\n                    " +
"        </div>\r\n                        </div>\r\n                    </div>\r\n              " +
"      <div");

WriteLiteral(" class=\"row\"");

WriteLiteral(">\r\n\r\n                        <div");

// Shown only while the create request is pending. The done callback hides it before branching on
// Success, and the fail callback only opens an alert.
WriteLiteral(" id=\"userAssistentWaitIndicator\"");

WriteLiteral(" class=\"waitIndicator panel panel-default\"");

WriteLiteral(" style=\"display: none;border: none;background-color: #f5f5f5; box-shadow: none\"");

WriteLiteral(">\r\n                            <span></span>\r\n                            <div");

WriteLiteral(" style=\"overflow-x: hidden\"");

WriteLiteral(">\r\n                                <div");

WriteLiteral(" class=\"loading5dots loading5dots-container\"");

WriteLiteral(" style=\"width: 50%; margin: 0 auto;\"");

WriteLiteral(">\r\n                                    <div></div>\r\n                                 " +
"   <div></div>\r\n                                    <div></div>\r\n                  " +
"                  <div></div>\r\n                                    <div></div>\r\n    " +
"                            </div>\r\n                            </div>\r\n                " +
"        </div>\r\n                        <div");

WriteLiteral(" class=\"pull-left\"");

WriteLiteral(">\r\n                            <button");

// Back from the check step to the template table. finalSave disables it when it sends the request,
// and it is not re-enabled.
WriteLiteral(" id=\"back2\"");

WriteLiteral(" type=\"button\"");

WriteLiteral(" class=\"btn btn-default\"");

WriteLiteral("><span");

WriteLiteral(" class=\"mdi mdi-arrow-left-bold  marginRight5\"");

WriteLiteral("></span>Zurück</button>\r\n                        </div>\r\n                      " +
"  <div");

WriteLiteral(" class=\"pull-right\"");

WriteLiteral(">\r\n                            <button");

// Sends the create request. It first marks step4 active and hides the four success lines, then
// runs the validator. Only a valid form leads on: finalSave and back2 are disabled, the wait
// indicator shows, the active language code goes into the hidden field, and userForm is serialized
// with refUserId, refVcsUserId and refTcsUserId appended before posting to
// window.addWizardUserAction.
WriteLiteral(" id=\"finalSave\"");

WriteLiteral(" type=\"button\"");

WriteLiteral(" class=\"btn btn-primary\"");

WriteLiteral("><span");

WriteLiteral(" class=\"mdi mdi-arrow-right-bold marginRight5\"");

WriteLiteral("></span>Benutzer anlegen</button>\r\n                        </div>\r\n              " +
"      </div>\r\n\r\n                </div>\r\n                <div");

WriteLiteral(" class=\"syrato-view-stepper-step-content\"");

WriteLiteral(" style=\"display: none;padding:15px\"");

// Shown when the create response has Success === true. A snackbar appears at the same time for
// 10000 ms, that is ten seconds, built from the last name and first name read from the form.
WriteLiteral(" id=\"createSummaryContainer\"");

WriteLiteral(">\r\n                    <div");

WriteLiteral(" class=\"row\"");

WriteLiteral(">\r\n                        <div");

WriteLiteral(" style=\"height: 605px\"");

WriteLiteral(">\r\n                            <h4>Der Benutzer wurde angelegt</h4>\r\n                   " +
"         <h4");

// handlingCreateSummaryContainer shows this only when the template's TCS id is non-blank and
// tcsExists is true. Example: TCS id " " and VCS id "12" with tcsExists true show only the VCS
// line, followed by successCreatedInMsg.
WriteLiteral(" id=\"successCreatedInTcs\"");

WriteLiteral(" style=\"display:none;\"");

WriteLiteral(">\r\n                                Als Mitarbeiter in TCS\r\n                     " +
"       </h4>\r\n                            <h4");

// Shown whenever the template's VCS id is non-blank, independent of tcsExists.
WriteLiteral(" id=\"successCreatedInVcs\"");

WriteLiteral(" style=\"display:none;\"");

WriteLiteral(">\r\n                                Als Mitarbeiter in VCS\r\n                     " +
"       </h4>\r\n                            <h4>\r\n                                Als Benut" +
"zer in SELLEZO\r\n                            </h4>\r\n                            <h4");

// At most one of the two hint lines appears. With any non-blank template id, tcsExists true
// selects this line and false selects successCreatedInMsgWithoutTcs. With both ids blank neither
// is shown.
WriteLiteral(" id=\"successCreatedInMsg\"");

WriteLiteral(" style=\"display: none;\"");

WriteLiteral(" >Ergänzen oder korrigieren Sie bei Bedarf Daten in den Systemen TCS und/oder VCS i" +
"m Bereich Mitarbeiter.</h4>\r\n                            <h4");

WriteLiteral(" id=\"successCreatedInMsgWithoutTcs\"");

WriteLiteral(" style=\"display: none;\"");

WriteLiteral(" >Ergänzen oder korrigieren Sie bei Bedarf Daten in VCS im Bereich Mitarbeiter.</h4>" +
"\r\n                            <ul");

WriteLiteral(" style=\"margin-top: 15px; font-size: larger; color: #005e9d\"");

WriteLiteral(">\r\n                                <li");

// Shown on every successful create. When data.Object is not null and has a positive length, its
// items are joined with ", " into the license message, which also appears as a snackbar: two items
// A and B end the text with "A, B".
WriteLiteral(" id=\"createSummary\"");

WriteLiteral(" style=\"list-style: none; display: none\"");

WriteLiteral(">\r\n\r\n                                </li>\r\n                            </ul>\r\n " +
"                       </div>\r\n                        <div");

WriteLiteral(" class=\"pull-right\"");

WriteLiteral(">\r\n                            <button");

// Reloads the page, so panels, forms, tables and the language choice all start over. The reload is
// the only way back from the summary.
WriteLiteral(" id=\"createdConfirmOk\"");

WriteLiteral(" type=\"button\"");

WriteLiteral(" class=\"btn btn-primary\"");

WriteLiteral(">OK\r\n                            </button>\r\n                        </div>\r\n       " +
"             </div>\r\n                </div>\r\n\r\n                <div");

WriteLiteral(" class=\"syrato-view-stepper-step-content\"");

WriteLiteral(" style=\"display: none;padding:15px\"");

WriteLiteral(" id=\"failedSummaryContainer\"");

WriteLiteral(">\r\n                    <div");

WriteLiteral(" class=\"row\"");

WriteLiteral(">\r\n                        <div");

WriteLiteral(" style=\"height: 605px\"");

WriteLiteral(">\r\n                            <ul");

WriteLiteral(" style=\"margin-top: 15px; font-size: larger; color: red\"");

WriteLiteral(">\r\n                                <li");

// Shown when the create response's Success is not strictly true. ErrorMessage is appended after a
// space to the fixed text. The panel offers no button, so the page stays on it until reloaded.
WriteLiteral(" id=\"failedSummary\"");

WriteLiteral(" style=\"list-style: none;\"");

WriteLiteral(">\r\n                                    Fehler beim Anlegen des Benutzers\r\n       " +
"                         </li>\r\n                            </ul>\r\n                 " +
"       </div>\r\n                    </div>\r\n                </div>\r\n\r\n\r\n            " +
"</div>\r\n        </div>\r\n    </div>\r\n</div>\r\n\r\n");

#line 894 "..\..\Views\User\UserWizard.cshtml"

    // The layout renders this section, so the script runs after the shared scripts that define
    // window.getUsersAction, window.addWizardUserAction and window.deleteWizardUserAction.
    DefineSection("scripts", () =>
    {

#line default
#line hidden
// The section body is only a delegate. Its markup is written when the layout renders the "scripts"
// section, and MVC raises an error when a view defines a section that its layout never renders.
WriteLiteral("\r\n    <script");

WriteLiteral(" type=\"text/javascript\"");

// Everything runs inside one jQuery ready callback, so all handlers and helpers share its locals:
// model, tcsExists, both forms, both tables and both validators. selectedUser is one variable
// written by the select handlers of both tables. getMonth() counts from 0, hence the + 1: the
// first month gives 0 + 1, padded to "01". The sourceURL line names this inline script in browser
// developer tools.
WriteLiteral(">\r\n        //# sourceURL=userIndex.js\r\n        $(document).ready(function () {\r\n   " +
"         var today = new Date();\r\n            var dd = String(today.getDate()).pa" +
"dStart(2, \'0\');\r\n            var mm = String(today.getMonth() + 1).padStart(2, " +
"\'0\');\r\n            var yyyy = today.getFullYear();\r\n            var model = ");

#line 903 "..\..\Views\User\UserWizard.cshtml"
// The whole view model is serialized to JSON and written raw into the script, so every public
// property reaches the browser. Only TcsExists is read here; when it is missing, the "|| false"
// fallback hides TCS.
Write(Html.Raw(Json.Encode(Model)));

#line default
#line hidden
// Everything with class tcs-required is hidden when TCS is absent. This covers the address, birth
// date and leave-date rows and the TCS summary lines. "today" is rebuilt as yyyy-mm-dd because a
// date input only accepts that format. padStart pads day and month to two digits, so March 5 gives
// "03" and "05". The four promises stay unassigned in this script, so Promise.all in initComplete
// gets undefined values and resolves at once.
WriteLiteral(";\r\n            var tcsExists = model.TcsExists || false;\r\n            if (!tcsExi" +
"sts) {\r\n                $(\'.tcs-required\').hide();\r\n            }\r\n            \r" +
"\n            today = yyyy + \'-\' + mm + \'-\' + dd;\r\n\r\n            $(\"#dateOfEntr" +
"y\").val(today);\r\n            var tcsPromise;\r\n            var vcsPromise;\r\n     " +
"       var rmaPromise;\r\n            var jpsPromise;\r\n            var selectedUser" +
";\r\n            var $userForm = $(\"#userForm\");\r\n            var $deleteUserForm " +
"= $(\"#deleteUserForm\");\r\n\r\n            var deleteUsersTable = $(\"#deleteUsersTabl" +
"e\").DataTable({\r\n                language: { url: \"");

#line 922 "..\..\Views\User\UserWizard.cshtml"
                            // Url.Content turns the app-relative ~ path into a path from the site
                            // root, so the DataTables language file is found under whatever
                            // virtual directory the application runs in.
                            Write(Url.Content("~/Content/DataTables/German.json"));

#line default
#line hidden
// sAjaxDataProp is set to "" so DataTables takes the array passed to callback as the row list
// itself. On Success === false the table is loaded empty and the server's ErrorMessage is shown.
// On a transport failure only the error text is alerted and callback is never called. rowId 'Id'
// gives each row the element id of the user, which lets a row be found with a '#'+Id selector. A
// length of -1 in lengthMenu means all rows, shown as "Alle". Sorting is on column 1, the
// "LastName, PreName" text. The hidden columns only carry row data for the select handler. Those
// marked searchable: false do not take part in the search box.
WriteLiteral("\" },\r\n                lengthMenu: [[5, 10, 25, 50, -1], [5, 10, 25, 50, \"" +
"Alle\"]],\r\n                pageLength: 10,\r\n                processing: true,\r\n" +
"                stateSave: false,\r\n                dom: \"Bftrp\",\r\n              " +
"  ajax: function(data, callback, settings) {\r\n                    $.post(window.g" +
"etUsersAction).done(function(response) {\r\n                        if (response.Su" +
"ccess === false) {\r\n                            settings.sAjaxDataProp = \"\";\r\n    " +
"                        callback([]);\r\n                            BootstrapDial" +
"og.alert(response.ErrorMessage);\r\n                        } else {\r\n              " +
"              settings.sAjaxDataProp = \"\";\r\n                            call" +
"back(response.Object);\r\n                        }\r\n                    }).fail(f" +
"unction(xhr, status, error) {\r\n                        BootstrapDialog.alert(err" +
"or);\r\n                    });\r\n                },\r\n                rowId: \'Id\'" +
",\r\n                columns:\r\n                [\r\n                    {\r\n        " +
"                data: \"Salutation\",\r\n                        render: function(" +
"data, type, row) {\r\n                            switch (data) {\r\n               " +
"             case \"Herr\":\r\n                                return \"<span class=\'md" +
"i mdi-human-male\'></span>\";\r\n                            case \"Frau\":\r\n         " +
"                           return \"<span class=\'mdi mdi-human-female\'></span>\";\r\n" +
"                            default:\r\n                                return \"\";" +
"\r\n                            }\r\n                        },\r\n                  " +
"      searchable: false,\r\n                        orderable: false,\r\n              " +
"          width: \"20px\"\r\n                    },\r\n                    {\r\n            " +
"            data: function(row, type, set) {\r\n                            return ro" +
"w.LastName + \", \" + row.PreName;\r\n                        },\r\n                  " +
"      title: \"Benutzer\",\r\n                        searchable: false\r\n             " +
"       },\r\n                    { data: \"Id\", visible: false, searchable: false },\r" +
"\n                    { data: \"PreName\", visible: false },\r\n                    { d" +
"ata: \"LastName\", visible: false },\r\n                    { data: \"VcsUserId\", visib" +
"le: false, searchable: false },\r\n                    { data: \"TcsUserId\", visible:" +
" false, searchable: false },\r\n                    { data: \"JpsResourceKeyData\", visib" +
"le: false, searchable: false },\r\n                    { data: \"RmaResourceKeyData\", " +
"visible: false, searchable: false },\r\n                    { data: \"Username\", visib" +
"le: false },\r\n                    { data: \"UserLanguage\", visible: false, searchabl" +
"e: false }\r\n                ],\r\n                columnDefs: [\r\n                    " +
"{\r\n                        targets: 11,\r\n                        render: function(d" +
"ata) {\r\n                            return data\r\n                                ? " +
"\"<span class=\'mdi mdi-key-variant\' data-toggle=\'tooltip\' title=\'Admin\'></span>\"" +
"\r\n                                : \"\";\r\n                        },\r\n              " +
"          width: \"10px\"\r\n                    }\r\n                ],\r\n                s" +
"elect: { style: \'single\' },\r\n                order: [[1, \"asc\"]],\r\n                bu" +
"ttons: [\r\n                ],\r\n                initComplete: function () {\r\n        " +
"            Promise.all([tcsPromise, vcsPromise, rmaPromise, jpsPromise])\r\n        " +
"            .then(function() {\r\n                        $(\"#loading5dots\").removeC" +
"lass(\"loading5dots-container\");\r\n                        var user = ");

#line 1004 "..\..\Views\User\UserWizard.cshtml"
             // ViewBag.User becomes either the bare token undefined or a quoted '#<id>' selector.
             // It must match the rowId of an existing row. Otherwise nothing is selected, because
             // the first-row fallback only runs when no user was passed.
             Write(Html.Raw(ViewBag.User == null ? "undefined" : "\'#" + ViewBag.User + "\'"));

#line default
#line hidden
// Without a preselected user the first row of the current page is selected, so a row is active as
// soon as the data loads. On select, the first selected row's data goes into the hidden
// delete-form inputs and "Weiter" is enabled. The full name is stored as "PreName, LastName", the
// reverse of the table's display order. Deselect clears the ids and the user name and disables
// "Weiter" again, so step 1 cannot be left without a selection. The full-name field is left
// untouched on deselect.
WriteLiteral(";\r\n                        if (user)\r\n                            deleteUsersTable.rows(user).select();\r\n                        else\r\n                            deleteUsersTable.row(\':eq(0)\', { page: \'current\' }).select();\r\n                    });\r\n                }\r\n            });\r\n\r\n            deleteUsersTable.on(\'select" +
"\',\r\n                function(e, dt, type, indexes) {\r\n                    if (type" +
" === \'row\') {\r\n                        selectedUser = deleteUsersTable.rows(indexes" +
").data()[0];\r\n                        $(\"#deleteUserId\").val(selectedUser.Id);\r\n   " +
"                     $(\"#deleteRefUserFullName\").val(selectedUser.PreName + \", \" + " +
"selectedUser.LastName);\r\n                        $(\"#deleteVcsUserId\").val(selectedU" +
"ser.VcsUserId);\r\n                        $(\"#deleteTcsUserId\").val(selectedUser.Tc" +
"sUserId);\r\n                        $(\"#deleteRefUserName\").val(selectedUser.Usernam" +
"e);\r\n                        $(\"#dnext1\").prop(\'disabled\', false);\r\n               " +
"     }\r\n                });\r\n\r\n            deleteUsersTable.on(\'deselect\',\r\n   " +
"             function(e, dt, type, indexes) {\r\n                    selectedUser = n" +
"ull;\r\n                    $(\"#deleteRefUserName\").val(\"\");\r\n                    $(\"" +
"#deleteUserId\").val(\"\");\r\n                    $(\"#deleteVcsUserId\").val(\"\");\r\n    " +
"                $(\"#deleteTcsUserId\").val(\"\");\r\n                    $(\"#dnext1\").pro" +
"p(\'disabled\', true);\r\n                });\r\n\r\n            var usersTable = $(\"#users" +
"Table\").DataTable({\r\n                language: { url: \"");

#line 1031 "..\..\Views\User\UserWizard.cshtml"
                            // Same language file as the delete table. Each table loads it through
                            // its own language option.
                            Write(Url.Content("~/Content/DataTables/German.json"));

#line default
#line hidden
// Same options as the delete table: the user list comes from one POST without paging parameters,
// DataTables does all sorting, searching and paging in the browser, and each row gets its Id as
// element id, so the preselection below can find it.
WriteLiteral("\" },\r\n                lengthMenu: [[5, 10, 25, 50, -1], [5, 10, 25, 50, \"" +
"Alle\"]],\r\n                pageLength: 10,\r\n                processing: true,\r\n" +
"                stateSave: false,\r\n                dom: \"Bftrp\",\r\n              " +
"  ajax: function(data, callback, settings) {\r\n                    $.post(window.g" +
"etUsersAction).done(function(response) {\r\n                        if (response.Su" +
"ccess === false) {\r\n                            settings.sAjaxDataProp = \"\";\r\n    " +
"                        callback([]);\r\n                            BootstrapDial" +
"og.alert(response.ErrorMessage);\r\n                        } else {\r\n              " +
"              settings.sAjaxDataProp = \"\";\r\n                            call" +
"back(response.Object);\r\n                        }\r\n                    }).fail(f" +
"unction(xhr, status, error) {\r\n                        BootstrapDialog.alert(err" +
"or);\r\n                    });\r\n                },\r\n                rowId: \'Id\'" +
",\r\n                columns:\r\n                [\r\n                    {\r\n        " +
"                data: \"Salutation\",\r\n                        render: function(" +
"data, type, row) {\r\n                            switch (data) {\r\n               " +
"             case \"Herr\":\r\n                                return \"<span class=\'md" +
"i mdi-human-male\'></span>\";\r\n                            case \"Frau\":\r\n         " +
"                           return \"<span class=\'mdi mdi-human-female\'></span>\";\r\n" +
"                            default:\r\n                                return \"\";" +
"\r\n                            }\r\n                        },\r\n                  " +
"      searchable: false,\r\n                        orderable: false,\r\n              " +
"          width: \"20px\"\r\n                    },\r\n                    {\r\n            " +
"            data: function(row, type, set) {\r\n                            return ro" +
"w.LastName + \", \" + row.PreName;\r\n                        },\r\n                  " +
"      title: \"Benutzer\",\r\n                        searchable: false\r\n             " +
"       },\r\n                    { data: \"Id\", visible: false, searchable: false },\r" +
"\n                    { data: \"PreName\", visible: false },\r\n                    { d" +
"ata: \"LastName\", visible: false },\r\n                    { data: \"VcsUserId\", visib" +
"le: false, searchable: false },\r\n                    { data: \"TcsUserId\", visible:" +
" false, searchable: false },\r\n                    { data: \"JpsResourceKeyData\", visib" +
"le: false, searchable: false },\r\n                    { data: \"RmaResourceKeyData\", " +
"visible: false, searchable: false },\r\n                    { data: \"Username\", visib" +
"le: false },\r\n                    { data: \"UserLanguage\", visible: false, searchabl" +
"e: false },\r\n                ],\r\n                columnDefs: [\r\n                 " +
"   {\r\n                        targets: 11,\r\n                        render: function" +
"(data) {\r\n                            return data\r\n                               " +
" ? \"<span class=\'mdi mdi-key-variant\' data-toggle=\'tooltip\' title=\'Admin\'></span" +
">\"\r\n                                : \"\";\r\n                        },\r\n                " +
"        width: \"10px\"\r\n                    }\r\n                ],\r\n                select: { style: \'single\' },\r\n                order: [[1, \"asc\"]],\r\n     " +
"           buttons: [\r\n                ],\r\n                initComplete: function () {" +
"\r\n                    Promise.all([tcsPromise, vcsPromise, rmaPromise, jpsPromise])\r" +
"\n                    .then(function() {\r\n                        $(\"#loading5dots" +
"\").removeClass(\"loading5dots-container\");\r\n                        var user = ");

#line 1143 "..\..\Views\User\UserWizard.cshtml"
             // The same ViewBag.User value drives both tables. A preselected user is therefore
             // selected in the delete table and in the template table at the same time, and the
             // template's hidden create fields are filled with that user's ids.
             Write(Html.Raw(ViewBag.User == null ? "undefined" : "\'#" + ViewBag.User + "\'"));

#line default
#line hidden
// The template table works like the delete table, but its select handler fills the create-form
// hidden fields. refUserName holds "PreName, LastName", which the check step shows as the template
// user. Deselect also resets the language title colour.
WriteLiteral(";\r\n                        if (user)\r\n                            usersTab" +
"le.rows(user).select();\r\n                        else\r\n                            " +
"usersTable.row(\':eq(0)\', { page: \'current\' }).select();\r\n                    });\r\n" +
"                }\r\n            });\r\n\r\n            usersTable.on(\'select\',\r\n       " +
"         function(e, dt, type, indexes) {\r\n                    if (type === \'row" +
"\') {\r\n                        selectedUser = usersTable.rows(indexes).data()[0];" +
"\r\n                        $(\"#userId\").val(selectedUser.Id);\r\n                    " +
"    $(\"#refUserName\").val(selectedUser.PreName + \", \" + selectedUser.LastName);\r\n" +
"                        $(\"#vcsUserId\").val(selectedUser.VcsUserId);\r\n             " +
"           $(\"#tcsUserId\").val(selectedUser.TcsUserId);\r\n                    }\r\n " +
"               });\r\n\r\n            usersTable.on(\'deselect\',\r\n                func" +
"tion(e, dt, type, indexes) {\r\n                    $(\'#userLanguage_title\').css(\"co" +
"lor\", \"black\");\r\n                    selectedUser = null;\r\n                    $(" +
"\"#refUserName\").val(\"\");\r\n                    $(\"#userId\").val(\"\");\r\n            " +
"        $(\"#vcsUserId\").val(\"\");\r\n                    $(\"#tcsUserId\").val(\"\");\r\n   " +
"             });\r\n            $(\"#userLanguage\").on(\"click\",\r\n                \"l" +
"i\",\r\n                function() {\r\n                    const $this = $(this);\r" +
"\n                    const languageCode = $this.attr(\"data-value\");\r\n            " +
"        activateElementInLanguageDropdown(languageCode);\r\n                });\r\n\r\n " +
"           function activateElementInLanguageDropdown(languageCode) {\r\n\r\n        " +
"        function graceFullFallbackForNotPresentLanguage() {\r\n                    c" +
"onst $elementsWithGermanLanguageCode = $(\"#userLanguage li[data-value=\'de\']\");\r\n   " +
"                 return $elementsWithGermanLanguageCode;\r\n                };\r\n\r\n  " +
"              const $userLanguageDropdownElements = $(\"#userLanguage li\");\r\n     " +
"           $userLanguageDropdownElements.removeClass(\"activeLanguage\");\r\n\r\n     " +
"           let $elementsWithCurrentLanguageCode = $(`#userLanguage li[data-value=\'" +
"${languageCode}\']`);\r\n                if ($elementsWithCurrentLanguageCode.size() <" +
" 1) {\r\n                    $elementsWithCurrentLanguageCode = graceFullFallbackFor" +
"NotPresentLanguage();\r\n                }\r\n                const cloneLanguage = $" +
"elementsWithCurrentLanguageCode.eq(0).clone();\r\n                $elementsWithCurre" +
"ntLanguageCode.addClass(\"activeLanguage\");\r\n                $(\"#userLanguage_title" +
"\").empty();\r\n                $(\"#userLanguage_title\").append(cloneLanguage);\r\n   " +
"         };\r\n\r\n            $(\"#createUserSelected\").click(function () {\r\n         " +
"       $(\"#selectActionContainer\").hide();\r\n                $(\"#createUserContain" +
"er\").show();\r\n            })\r\n            $(\"#deleteUserSelected\").click(function" +
" () {\r\n                $(\"#selectActionContainer\").hide();\r\n                $(\"#d" +
"eleteUserContainer\").show();\r\n            })\r\n\r\n            var userFormValidator " +
"= $userForm.validate({\r\n                rules: {\r\n                    username: { r" +
"equired: true },\r\n                    password: { required: true },\r\n               " +
"     lastname: { required: true },\r\n                    prename: { required: true " +
"},\r\n                    salutation: { required: true },\r\n                    use" +
"rLanguage: { required: true }\r\n                }\r\n            });\r\n\r\n            v" +
"ar deleteUserFormValidator = $deleteUserForm.validate({\r\n                ignore: \"\"" +
",\r\n                rules: {\r\n                    deleteUserId: { required: true }," +
"\r\n                    deleteRefUserFullName: { required: true },\r\n                 " +
"   deleteVcsUserId: { required: true },\r\n                    deleteTcsUserId: { req" +
"uired: true },\r\n                    deleteRefUserName: { required: true }\r\n         " +
"       }\r\n            });\r\n\r\n            $(\"#finalSave\").click(function () {\r\n " +
"               $(\"#step3\").removeClass(\"syrato-view-stepper-step-active\");\r\n          " +
"      $(\"#step4\").addClass(\"syrato-view-stepper-step-active\");\r\n                $(\'#" +
"successCreatedInTcs, #successCreatedInVcs, #successCreatedInMsg, #successCreatedInM" +
"sgWithoutTcs\').hide();\r\n\r\n                if ($userForm.valid()) {\r\n                " +
"    $(\"#finalSave\").prop(\"disabled\", \"disabled\");\r\n                    $(\"#back2\")." +
"prop(\"disabled\", \"disabled\");\r\n                    $(\"#userAssistentWaitIndicator" +
"\").show();\r\n                    $(\"#userLanguageHiddenField\").val($(\".activeLangua" +
"ge\").attr(\'data-value\'));\r\n                    var formSerialized = $userForm.seri" +
"alize();\r\n                    var action = window.addWizardUserAction;\r\n         " +
"           var refUserId = $(\"#userId\").val();\r\n                    var refVcsUserI" +
"d = $(\"#vcsUserId\").val();\r\n                    var refTcsUserId = $(\"#tcsUserId\")." +
"val();\r\n                    formSerialized += \"&refUserId=\" + refUserId + \"&refVcsU" +
"serId=\" + refVcsUserId + \"&refTcsUserId=\" + refTcsUserId;\r\n                    $" +
".post(action, formSerialized).done(function (data) {\r\n                        $(\"" +
"#userAssistentWaitIndicator\").hide();\r\n                        if (data.Success ==" +
"= true) {\r\n                            handlingCreateSummaryContainer(refTcsUserId, r" +
"efVcsUserId);\r\n                            userFormValidator.resetForm();\r\n         " +
"                   $.snackbar({\r\n                                content: $(\"#lastn" +
"ame\").val() +\r\n                                    \', \' +\r\n                            " +
"        $(\"#prename\").val() +\r\n                                    \' erfolgreich ge" +
"speichert.\',\r\n                                timeout: 10000\r\n            " +
"                });\r\n                            $(\"#confirmBody\").hide();\r\n        " +
"                    $(\"#createSummaryContainer\").show();\r\n                        " +
"    $(\"#createSummary\").show();\r\n\r\n                            if (data.Object !== " +
"null && data.Object.length > 0) {\r\n                                let errorMsg = \"Fo" +
"lgende Lizenzen konnten nicht zugewiesen werden: \" + data.Object.join(\', \');\r\n   " +
"                             $(\"#createSummary\").show();\r\n                        " +
"        $(\"#createSummary\").text(errorMsg);\r\n                                $.sna" +
"ckbar({\r\n                                    content: \"Folgende Lizenzen konnten ni" +
"cht zugewiesen werden: \" + data.Object.join(\', \'),\r\n                              " +
"      timeout: 10000\r\n                                });\r\n                        " +
"    } else {\r\n\r\n                            }\r\n                        } else {\r\n " +
"                           $(\"#confirmBody\").hide();\r\n                             " +
"   $(\"#failedSummaryContainer\").show();\r\n                            $(\"#failedSu" +
"mmary\").text($(\"#failedSummary\").text() + \" \" + data.ErrorMessage);\r\n\r\n       " +
"                 }\r\n                    }).fail(function(xhr, status, error) {\r\n  " +
"                      BootstrapDialog.alert(error);\r\n                    });\r\n   " +
"             }\r\n            });\r\n\r\n\r\n            $(\"#finalDelete\").click(functi" +
"on () {\r\n                $(\"#dstep3\").removeClass(\"syrato-view-stepper-step-active" +
"\");\r\n                $(\"#dstep4\").addClass(\"syrato-view-stepper-step-active\");\r\n    " +
"            $(\'#successDeletedInTcs, #successDeletedInVcs\').hide();\r\n\r\n            " +
"    if ($deleteUserForm.valid()) {\r\n                    $(\"#finalDelete\").prop(\"d" +
"isabled\", \"disabled\");\r\n                    $(\"#dback2\").prop(\"disabled\", \"disa" +
"bled\");\r\n                    $(\"#deleteUserAssistentWaitIndicator\").show();\r\n    " +
"                var formSerialized = $deleteUserForm.serialize();\r\n                " +
"    var action = window.deleteWizardUserAction;\r\n                    var refUserId" +
" = $(\"#deleteUserId\").val();\r\n                    var refVcsUserId = $(\"#deleteVc" +
"sUserId\").val();\r\n                    var refTcsUserId = $(\"#deleteTcsUserId\").val()" +
";\r\n                    formSerialized += \"&refUserId=\" + refUserId + \"&refVcsUserI" +
"d=\" + refVcsUserId + \"&refTcsUserId=\" + refTcsUserId;\r\n                    $.pos" +
"t(action, formSerialized).done(function (data) {\r\n                        $(\"#delete" +
"UserAssistentWaitIndicator\").hide();\r\n                        if (data.Success ==" +
"= true) {\r\n                            handlingDeleteSummaryContainer(refTcsUserId, " +
"refVcsUserId)\r\n                            deleteUserFormValidator.resetForm();\r\n   " +
"                         $.snackbar({\r\n                                content: $(\"#" +
"deleteCheckName\").text() +\r\n                                    \' erfolgreich gelöscht.\',\r" +
"\n                                timeout: 10000\r\n                            });\r\n    " +
"                        $(\"#deleteConfirmBody\").hide();\r\n                          " +
"  $(\"#deleteSummaryContainer\").show();\r\n                            $(\"#deleteSum" +
"mary\").show();\r\n                            if (data.Object !== null && data.Objec" +
"t != void 0 && data.Object.length > 0) {\r\n                                let errorM" +
"sg = \"Fehler beim Löschen des Benutzers: \" + data.Object;\r\n                      " +
"          $(\"#deleteSummary\").show();\r\n                                $(\"#delete" +
"Summary\").text(errorMsg);\r\n                                $.snackbar({\r\n         " +
"                           content: \"Fehler beim Löschen des Benutzers: \" + data.O" +
"bject,\r\n                                    timeout: 10000\r\n                     " +
"           });\r\n                            } else {\r\n\r\n                        " +
"    }\r\n                        } else {\r\n                            $(\"#deleteCo" +
"nfirmBody\").hide();\r\n                            $(\"#deleteFailedSummaryContainer" +
"\").show();\r\n                            $(\"#deleteFailedSummary\").text($(\"#deleteF" +
"ailedSummary\").text() + \" \" + data.ErrorMessage);\r\n\r\n                        }\r\n " +
"                   }).fail(function(xhr, status, error) {\r\n                        " +
"BootstrapDialog.alert(error);\r\n                    });\r\n                }\r\n        " +
"    });\r\n\r\n            $(\"#next1\").click(function () {\r\n                if ($us" +
"erForm.valid() === false) {\r\n                    scrollToId(\"#username\", \"slow\"," +
" 20);\r\n                    return;\r\n                }\r\n                $(\"#user" +
"sPanelBody\").show();\r\n                $(\"#newUserContainer\").hide();\r\n            " +
"    $(\"#step1\").removeClass(\"syrato-view-stepper-step-active\");\r\n                $(" +
"\"#step2\").addClass(\"syrato-view-stepper-step-active\");\r\n\r\n            });\r\n\r\n    " +
"        $(\"#dnext1\").click(function () {\r\n                if ($deleteUserForm.vali" +
"d() === false) return;\r\n                $(\"#leaveDateContainer\").show();\r\n     " +
"           $(\"#deleteUsersPanelBody\").hide();\r\n                $(\"#dstep1\").remove" +
"Class(\"syrato-view-stepper-step-active\");\r\n                $(\"#dstep2\").addClass(\"ks" +
"r-view-stepper-step-active\");\r\n            });\r\n\r\n            $(\"#next2\").click(fun" +
"ction () {\r\n                $(\"#confirmBody\").show();\r\n                $(\"#usersP" +
"anelBody\").hide();\r\n                $(\"#step2\").removeClass(\"syrato-view-stepper-ste" +
"p-active\");\r\n                $(\"#step3\").addClass(\"syrato-view-stepper-step-active\");" +
"\r\n                fillCheckDataUi();\r\n            });\r\n\r\n            $(\"#dnext2\")." +
"click(function () {\r\n                $(\"#deleteConfirmBody\").show();\r\n            " +
"    $(\"#leaveDateContainer\").hide();\r\n                $(\"#dstep2\").removeClass(\"k" +
"sr-view-stepper-step-active\");\r\n                $(\"#dstep3\").addClass(\"syrato-view-ste" +
"pper-step-active\");\r\n                fillCheckDataUiDelete();\r\n            });\r\n   " +
"         $(\"#back1\").click(function () {\r\n                $(\"#usersPanelBody\").hid" +
"e();\r\n                $(\"#newUserContainer\").show();\r\n                $(\"#step2\")" +
".removeClass(\"syrato-view-stepper-step-active\");\r\n                $(\"#step1\").add" +
"Class(\"syrato-view-stepper-step-active\");\r\n            });\r\n\r\n\r\n            $(\"#bac" +
"k2\").click(function () {\r\n                $(\"#confirmBody\").hide();\r\n           " +
"     $(\"#usersPanelBody\").show();\r\n                $(\"#step3\").removeClass(\"syrato-" +
"view-stepper-step-active\");\r\n                $(\"#step2\").addClass(\"syrato-view-steppe" +
"r-step-active\");\r\n            });\r\n\r\n            $(\"#dback1\").click(function () " +
"{\r\n                $(\"#leaveDateContainer\").hide();\r\n                $(\"#deleteU" +
"sersPanelBody\").show();\r\n                $(\"#dstep2\").removeClass(\"syrato-view-steppe" +
"r-step-active\");\r\n                $(\"#dstep1\").addClass(\"syrato-view-stepper-step-acti" +
"ve\");\r\n            });\r\n\r\n\r\n            $(\"#dback2\").click(function () {\r\n      " +
"          $(\"#deleteConfirmBody\").hide();\r\n                $(\"#leaveDateContainer" +
"\").show();\r\n                $(\"#dstep3\").removeClass(\"syrato-view-stepper-step-activ" +
"e\");\r\n                $(\"#dstep2\").addClass(\"syrato-view-stepper-step-active\");\r\n      " +
"      });\r\n\r\n            $(\'#createdConfirmOk\').click(function () {\r\n             " +
"   window.location.reload();\r\n            });\r\n\r\n            $(\'#deletedConfirmOk" +
"\').click(function () {\r\n                window.location.reload();\r\n            });" +
"\r\n\r\n            activateElementInLanguageDropdown();\r\n\r\n            function fill" +
"CheckDataUi() {\r\n                $(\"#checkPrename\").text($(\"#prename\").val());\r\n " +
"               $(\"#checkLastname\").text($(\"#lastname\").val());\r\n                $" +
"(\"#checkBirth\").text(moment($(\"#dateOfBirth\").val()).format(\'DD.MM.YYYY\'));\r\n      " +
"          $(\"#checkEntry\").text(moment($(\"#dateOfEntry\").val()).format(\'DD.MM.YYYY" +
"\'));\r\n                $(\"#checkUsername\").text($(\"#username\").val());\r\n              " +
"  $(\"#checkRefUser\").text($(\"#refUserName\").val());\r\n                $(\"#checkOrt" +
"\").text($(\"#ort\").val());\r\n                $(\"#checkStreet\").text($(\"#street\").va" +
"l());\r\n                $(\"#checkPlz\").text($(\"#plz\").val());\r\n                $(\"" +
"#checkTel\").text($(\"#tel\").val());\r\n                $(\"#checkMail\").text($(\"#mail\")" +
".val());\r\n            };\r\n\r\n            function fillCheckDataUiDelete() {\r\n      " +
"          $(\"#deleteCheckName\").text($(\"#deleteRefUserFullName\").val());\r\n         " +
"       var formattedDate = moment($(\"#dateOfLeave\").val()).format(\'DD.MM.YYYY\');" +
"\r\n                $(\"#checkLeave\").text(formattedDate);\r\n" +
"                $(\"#deleteCheckUs" +
"ername\").text($(\"#deleteRefUserName\").val());\r\n                $(\"#checkLeaveSumma" +
"ry\").text(formattedDate);\r\n            };\r\n\r\n            function scrollToId(id, spe" +
"ed, offSet) {\r\n                let targetOffset = $(id).offset().top - offSet;\r\n   " +
"             $(\'html,body\').animate({ scrollTop: targetOffset }, speed);\r\n         " +
"   };\r\n\r\n            function isNullOrUndefinedOrStringIsNullOrWhiteSpace(value) {\r" +
"\n                return (value === null ||\r\n                    value === undefine" +
"d ||\r\n                    (typeof value === \'string\' && value.trim() === \'\'));\r\n    " +
"        };\r\n\r\n            function handlingCreateSummaryContainer(refTcsUserId, refVc" +
"sUserId) {\r\n                let isRefTcsUserIdValid = isNullOrUndefinedOrStringIsN" +
"ullOrWhiteSpace(refTcsUserId) === false;\r\n                let isRefVcsUserIdValid = " +
"isNullOrUndefinedOrStringIsNullOrWhiteSpace(refVcsUserId) === false;\r\n             " +
"   if (isRefTcsUserIdValid && tcsExists == true) $(\'#successCreatedInTcs\').show();" +
"\r\n                if (isRefVcsUserIdValid) $(\'#successCreatedInVcs\').show();\r\n     " +
"           if (isRefTcsUserIdValid || isRefVcsUserIdValid) {\r\n                    if" +
" (tcsExists == true) $(\'#successCreatedInMsg\').show();\r\n                    else {\r" +
"\n                        $(\'#successCreatedInMsgWithoutTcs\').show();\r\n             " +
"       }\r\n                } \r\n            };\r\n\r\n            function handlingDeleteS" +
"ummaryContainer(refTcsUserId, refVcsUserId) {\r\n                let dateOfLeave = $(" +
"\"#dateOfLeave\").val();\r\n                if (isValidDate(dateOfLeave) && isNullOrUn" +
"definedOrStringIsNullOrWhiteSpace(refTcsUserId) === false && tcsExists == true)\r\n     " +
"               $(\'#successDeletedInTcs\').show();\r\n\r\n                if (isNullOrU" +
"ndefinedOrStringIsNullOrWhiteSpace(refVcsUserId) === false)\r\n                    $(" +
"\'#successDeletedInVcs\').show();\r\n            };\r\n\r\n            function isValidDate(d" +
"ateString) {\r\n                var date = new Date(dateString);\r\n                ret" +
"urn !isNaN(date.getTime());\r\n            }\r\n\r\n        });\r\n    </script>\r\n");

#line 1431 "..\..\Views\User\UserWizard.cshtml"
    });

#line default
#line hidden
        }
        #pragma warning restore 1591

        /// <summary>
        /// Gets the application instance.
        /// </summary>
        /// <value>The application instance.</value>
        protected global_asax ApplicationInstance
        {
            // If the running application instance is not a global_asax, the cast throws an
            // InvalidCastException when this getter is read.
            get
            {
                // Casts the current application instance to the app's global_asax type.
                return (global_asax)Context.ApplicationInstance;
            }
        }
    }
}
