/*
 * Renders the page for setting up SQL Server backup schedules and writes the script that drives it
 * in the browser. Execute writes the markup in a fixed order. That markup holds the global
 * switches, one form per backup type (full, differential and transaction log), the notification
 * form, three tables and a confirmation dialog. The script section then loads the stored settings
 * into the fields and fills the tables by POSTing to SqlMaintenance controller actions. On save it
 * validates the forms and asks for confirmation, then posts every field plus the edited rows of
 * the database table as one settings object.
 */
namespace ASP
{
    using Microsoft.AspNet.Identity;
    using System;
    using System.Security.Claims;
    using System.Web;
    using System.Web.Helpers;
    using System.Web.Mvc;
    using System.Web.Mvc.Ajax;
    using System.Web.Optimization;

    /// <summary>
    /// Razor view page with a dynamic model. Nothing reads Model here, because all data reaches the
    /// page later through AJAX calls. The server-side work is limited to the title, the resolved
    /// URLs and the scripts section.
    /// </summary>
    public class _Page_Views_SqlMaintenance_Index_cshtml : System.Web.Mvc.WebViewPage<dynamic>
    {
        public _Page_Views_SqlMaintenance_Index_cshtml()
        {
        }
        /// <summary>
        /// Gives typed access to the running application object by casting the request's
        /// ApplicationInstance to global_asax. The cast throws if the application object is of
        /// another type.
        /// </summary>
        protected global_asax ApplicationInstance
        {
            get
            {
                return ((global_asax)(this.Context.ApplicationInstance));
            }
        }
        /// <summary>
        /// Writes the whole response body in one pass. Each WriteLiteral emits a raw fragment in
        /// document order, so moving or splitting a call changes the HTML structure. The few Write
        /// calls HTML-encode their values before output.
        /// </summary>
        public override void Execute()
        {
            // The title goes into ViewBag so that the layout can use it as well as the heading
            // below. It has to be set before the heading is written.
            this.ViewBag.Title = "Backup-Zeitpläne";

WriteLiteral("\r\n\r\n<div");

WriteLiteral(" class=\"row\"");

WriteLiteral(">\r\n    <div");

WriteLiteral(" class=\"col-xs-12\"");

WriteLiteral(">\r\n        <h2");

WriteLiteral(" class=\"site-title\"");

WriteLiteral(">\r\n            <span");

WriteLiteral(" class=\"mdi mdi-database marginRight5\"");

WriteLiteral(" aria-hidden=\"true\"");

WriteLiteral("></span>");

// Write HTML-encodes the dynamic ViewBag value, so special characters in the title appear as text
// in the heading.
Write(this.ViewBag.Title);

WriteLiteral("\r\n        </h2>\r\n        <div");

WriteLiteral(" style=\"overflow-x: hidden; margin-top: -15px\"");

WriteLiteral(">\r\n            <div");

// The loading animation is shown while the class loading5dots-container is present. The script
// removes that class once the stored settings have answered and adds it again while defaults are
// being fetched.
WriteLiteral(" id=\"backupLoading\"");

WriteLiteral(" class=\"loading5dots loading5dots-container\"");

WriteLiteral(">\r\n                <div></div>\r\n                <div></div>\r\n                <div></div>\r\n                <div></div>\r\n                <div></div>\r\n                <span");

WriteLiteral(" class=\"sr-only\"");

WriteLiteral(">Lädt...</span>\r\n            </div>\r\n        </div>\r\n        <button");

WriteLiteral(" type=\"button\"");

WriteLiteral(" class=\"btn btn-default btn-sm marginBottom10\"");

// The loadDefault handler in the script asks for confirmation before it overwrites the fields with
// the server's default settings. Nothing is saved until the user presses Save.
WriteLiteral(" id=\"loadDefault\"");

WriteLiteral("><span");

WriteLiteral(" class=\"mdi mdi-download marginRight5\"");

WriteLiteral("></span>Standardeinstellung laden</button>\r\n\r\n        <div");

WriteLiteral(" class=\"form-group\"");

WriteLiteral(">\r\n\r\n            <input");

WriteLiteral(" type=\"checkbox\"");

// Master switch for creating backups. Save sends its checked state as IsBackupActive, and
// fillFields sets it from the same property.
WriteLiteral(" name=\"isBackupActive\"");

WriteLiteral(" class=\"bootstrap-switch\"");

WriteLiteral(" id=\"isBackupActive\"");

WriteLiteral(" style=\"margin: 0\"");

WriteLiteral(" value=\"true\"");

WriteLiteral(">\r\n            <label");

WriteLiteral(" for=\"isBackupActive\"");

WriteLiteral(">Sicherungen erstellen</label>\r\n\r\n        </div>\r\n        <form");

// This form and the others on the page are never submitted. They only give jQuery Validate a
// scope, and Save reads each field directly by id.
WriteLiteral(" id=\"CleanupForm\"");

WriteLiteral(">\r\n            <div");

WriteLiteral(" class=\"form-group\"");

WriteLiteral(">\r\n                <label");

WriteLiteral(" for=\"cleanupTime\"");

WriteLiteral(">Löschen der Sicherungen die weiter als </label>\r\n                <input");

WriteLiteral(" type=\"number\"");

// The tooltip states that 0 leaves deletion to the SELLEZO. The count is in full backups, not days,
// and is sent as CleanupTimeWeeks.
WriteLiteral(" title=\"bei 0 steuert das SELLEZO automatisch das Löschenverhalten\"");

WriteLiteral(" name=\"cleanupTime\"");

WriteLiteral(" class=\"bootstrap-switch\"");

WriteLiteral(" id=\"cleanupTime\"");

WriteLiteral(" style=\"margin: 0\"");

// The min attribute restricts the browser's spinner. The CleanupForm validator separately requires
// a number of at least 0, so an empty field blocks saving.
WriteLiteral(" min=\"0\"");

WriteLiteral(" />\r\n                <label");

WriteLiteral(" for=\"cleanupTime\"");

WriteLiteral("> vollständige Sicherungen zurückliegen</label>\r\n            </div>\r\n        </form>\r\n\r\n        <form");

// Separate form so that the timeout can be validated on its own. Its rule also requires a number
// of at least 0, and the value is posted unchanged as CommandTimeout.
WriteLiteral(" id=\"CommandTimeoutForm\"");

WriteLiteral(">\r\n            <div");

WriteLiteral(" class=\"form-group\"");

WriteLiteral(">\r\n                <label");

WriteLiteral(" for=\"commandTimeout\"");

WriteLiteral(">Ausführungstimeout in Sekunden</label>\r\n                <input");

WriteLiteral(" type=\"number\"");

// The tooltip describes 0 as no time limit. The page itself only passes the number on.
WriteLiteral(" title=\"0 bedeutet eine unbegrenzte Wartezeit (kein Timeout)\"");

WriteLiteral(" name=\"commandTimeout\"");

WriteLiteral(" class=\"bootstrap-switch\"");

WriteLiteral(" id=\"commandTimeout\"");

WriteLiteral(" style=\"margin: 0\"");

WriteLiteral(" min=\"0\"");

WriteLiteral(" />\r\n            </div>\r\n        </form>\r\n\r\n\r\n    </div>\r\n</div>\r\n\r\n<div");

WriteLiteral(" class=\"row\"");

WriteLiteral(">\r\n    <div");

WriteLiteral(" class=\"col-md-6 col-lg-3\"");

WriteLiteral(">\r\n        <div");

WriteLiteral(" class=\"panel panel-syrato\"");

WriteLiteral(">\r\n            <div");

WriteLiteral(" class=\"panel-heading clickable\"");

WriteLiteral(">\r\n                <h3");

WriteLiteral(" class=\"panel-title\"");

WriteLiteral(">\r\n                    <span");

WriteLiteral(" class=\"mdi mdi-calendar-clock mdi-20px marginRight5\"");

WriteLiteral(" aria-hidden=\"true\"");

WriteLiteral("></span>\r\n                    Vollständige Sicherung\r\n                    <i");

WriteLiteral(" class=\"glyphicon glyphicon-chevron-up pull-right\"");

WriteLiteral(" aria-hidden=\"true\"");

WriteLiteral("></i>\r\n                </h3>\r\n            </div>\r\n            <div");

WriteLiteral(" class=\"panel-body\"");

WriteLiteral(">\r\n                <form");

// Full backup schedule. Its validator requires a time and at least one checked weekday, so an
// empty full schedule stops Save before the confirmation dialog opens.
WriteLiteral(" id=\"FullForm\"");

WriteLiteral(">\r\n                    <div");

WriteLiteral(" class=\"form-group\"");

WriteLiteral(">\r\n                        <label");

WriteLiteral(" for=\"isFullMonday\"");

WriteLiteral(">Montag</label>\r\n                        <input");

WriteLiteral(" type=\"checkbox\"");

// All seven full-backup checkboxes share this name so that the validator's FullWeekDay[] rule
// treats them as one group. A single checked day satisfies minlength 1. Each box is still read and
// set separately by its own id.
WriteLiteral(" name=\"FullWeekDay[]\"");

WriteLiteral(" class=\"bootstrap-switch\"");

WriteLiteral(" id=\"isFullMonday\"");

WriteLiteral(" style=\"margin: 0; width: 20px;\"");

// The value attribute only matters for normal form submission, which never happens here. The
// script uses the checked property both when filling and when saving.
WriteLiteral(" value=\"true\"");

WriteLiteral(">\r\n                        <label");

WriteLiteral(" for=\"isFullTuesday\"");

WriteLiteral(">Dienstag</label>\r\n                        <input");

WriteLiteral(" type=\"checkbox\"");

WriteLiteral(" name=\"FullWeekDay[]\"");

WriteLiteral(" class=\"bootstrap-switch\"");

WriteLiteral(" id=\"isFullTuesday\"");

WriteLiteral(" style=\"margin: 0; width: 20px;\"");

WriteLiteral(" value=\"true\"");

WriteLiteral(">\r\n                        <label");

WriteLiteral(" for=\"isFullWednesday\"");

WriteLiteral(">Mittwoch</label>\r\n                        <input");

WriteLiteral(" type=\"checkbox\"");

WriteLiteral(" name=\"FullWeekDay[]\"");

WriteLiteral(" class=\"bootstrap-switch\"");

WriteLiteral(" id=\"isFullWednesday\"");

WriteLiteral(" style=\"margin: 0\"");

WriteLiteral(" value=\"true\"");

WriteLiteral(">\r\n                    </div>\r\n                    <div");

WriteLiteral(" class=\"form-group\"");

WriteLiteral(">\r\n                        <label");

WriteLiteral(" for=\"isFullThursday\"");

WriteLiteral(">Donnerstag</label>\r\n                        <input");

WriteLiteral(" type=\"checkbox\"");

WriteLiteral(" name=\"FullWeekDay[]\"");

WriteLiteral(" class=\"bootstrap-switch\"");

WriteLiteral(" id=\"isFullThursday\"");

WriteLiteral(" style=\"margin: 0; width: 20px;\"");

WriteLiteral(" value=\"true\"");

WriteLiteral(">\r\n                        <label");

WriteLiteral(" for=\"isFullFriday\"");

WriteLiteral(">Freitag</label>\r\n                        <input");

WriteLiteral(" type=\"checkbox\"");

WriteLiteral(" name=\"FullWeekDay[]\"");

WriteLiteral(" class=\"bootstrap-switch\"");

WriteLiteral(" id=\"isFullFriday\"");

WriteLiteral(" style=\"margin: 0; width: 20px;\"");

WriteLiteral(" value=\"true\"");

WriteLiteral(">\r\n                        <label");

WriteLiteral(" for=\"isFullSaturday\"");

WriteLiteral(">Samstag</label>\r\n                        <input");

WriteLiteral(" type=\"checkbox\"");

WriteLiteral(" name=\"FullWeekDay[]\"");

WriteLiteral(" class=\"bootstrap-switch\"");

WriteLiteral(" id=\"isFullSaturday\"");

WriteLiteral(" style=\"margin: 0; width: 20px;\"");

WriteLiteral(" value=\"true\"");

WriteLiteral(">\r\n                        <label");

WriteLiteral(" for=\"isFullSunday\"");

WriteLiteral(">Sonntag</label>\r\n                        <input");

WriteLiteral(" type=\"checkbox\"");

WriteLiteral(" name=\"FullWeekDay[]\"");

WriteLiteral(" class=\"bootstrap-switch\"");

WriteLiteral(" id=\"isFullSunday\"");

WriteLiteral(" style=\"margin: 0; width: 20px;\"");

WriteLiteral(" value=\"true\"");

WriteLiteral(">\r\n                    </div>\r\n                    <div");

WriteLiteral(" class=\"form-group\"");

WriteLiteral(">\r\n                        <label");

WriteLiteral(" for=\"timeFullBackup\"");

WriteLiteral(">Zeitpunkt</label>\r\n                        <input");

// A native time input holds values as HH:mm. That is why fillFields runs stored times through
// toTime, and why Save posts the string exactly as the input holds it.
WriteLiteral(" type=\"time\"");

WriteLiteral(" class=\"form-control\"");

WriteLiteral(" id=\"timeFullBackup\"");

WriteLiteral(" name=\"timeFullBackup\"");

WriteLiteral(">\r\n                    </div>\r\n                </form>\r\n            </div>\r\n        </div>\r\n    </div>\r\n    <div");

WriteLiteral(" class=\"col-md-6 col-lg-3\"");

WriteLiteral(">\r\n        <div");

WriteLiteral(" class=\"panel panel-syrato\"");

WriteLiteral(">\r\n            <div");

WriteLiteral(" class=\"panel-heading clickable\"");

WriteLiteral(">\r\n                <h3");

WriteLiteral(" class=\"panel-title\"");

WriteLiteral(">\r\n                    <span");

WriteLiteral(" class=\"mdi mdi-calendar-clock mdi-20px marginRight5\"");

WriteLiteral(" aria-hidden=\"true\"");

WriteLiteral("></span>\r\n                    Differenzielle Sicherung\r\n                    <i");

WriteLiteral(" class=\"glyphicon glyphicon-chevron-up pull-right\"");

WriteLiteral(" aria-hidden=\"true\"");

WriteLiteral("></i>\r\n                </h3>\r\n            </div>\r\n            <div");

WriteLiteral(" class=\"panel-body\"");

WriteLiteral(">\r\n                <form");

// Differential schedule. No validator is set up for this form, so the check Save runs on it finds
// no rules and the differential days and time may stay empty.
WriteLiteral(" id=\"DiffForm\"");

WriteLiteral(">\r\n\r\n                    <div");

WriteLiteral(" class=\"form-group\"");

WriteLiteral(">\r\n                        <label");

WriteLiteral(" for=\"isDiffMonday\"");

WriteLiteral(">Montag</label>\r\n                        <input");

WriteLiteral(" type=\"checkbox\"");

// Group name for the differential weekdays. No rule refers to it, so it only groups the boxes in
// the markup.
WriteLiteral(" name=\"DiffWeekday[]\"");

WriteLiteral(" class=\"bootstrap-switch\"");

WriteLiteral(" id=\"isDiffMonday\"");

WriteLiteral(" style=\"margin: 0; width: 20px;\"");

WriteLiteral(" value=\"true\"");

WriteLiteral(">\r\n                        <label");

WriteLiteral(" for=\"isDiffTuesday\"");

WriteLiteral(">Dienstag</label>\r\n                        <input");

WriteLiteral(" type=\"checkbox\"");

WriteLiteral(" name=\"DiffWeekday[]\"");

WriteLiteral(" class=\"bootstrap-switch\"");

WriteLiteral(" id=\"isDiffTuesday\"");

WriteLiteral(" style=\"margin: 0; width: 20px;\"");

WriteLiteral(" value=\"true\"");

WriteLiteral(">\r\n                        <label");

WriteLiteral(" for=\"isDiffWednesday\"");

WriteLiteral(">Mittwoch</label>\r\n                        <input");

WriteLiteral(" type=\"checkbox\"");

WriteLiteral(" name=\"DiffWeekday[]\"");

WriteLiteral(" class=\"bootstrap-switch\"");

WriteLiteral(" id=\"isDiffWednesday\"");

WriteLiteral(" style=\"margin: 0\"");

WriteLiteral(" value=\"true\"");

WriteLiteral(">\r\n                    </div>\r\n                    <div");

WriteLiteral(" class=\"form-group\"");

WriteLiteral(">\r\n                        <label");

WriteLiteral(" for=\"isDiffThursday\"");

WriteLiteral(">Donnerstag</label>\r\n                        <input");

WriteLiteral(" type=\"checkbox\"");

WriteLiteral(" name=\"DiffWeekday[]\"");

WriteLiteral(" class=\"bootstrap-switch\"");

WriteLiteral(" id=\"isDiffThursday\"");

WriteLiteral(" style=\"margin: 0; width: 20px;\"");

WriteLiteral(" value=\"true\"");

WriteLiteral(">\r\n                        <label");

WriteLiteral(" for=\"isDiffFriday\"");

WriteLiteral(">Freitag</label>\r\n                        <input");

WriteLiteral(" type=\"checkbox\"");

WriteLiteral(" name=\"DiffWeekday[]\"");

WriteLiteral(" class=\"bootstrap-switch\"");

WriteLiteral(" id=\"isDiffFriday\"");

WriteLiteral(" style=\"margin: 0; width: 20px;\"");

WriteLiteral(" value=\"true\"");

WriteLiteral(">\r\n                        <label");

WriteLiteral(" for=\"isDiffSaturday\"");

WriteLiteral(">Samstag</label>\r\n                        <input");

WriteLiteral(" type=\"checkbox\"");

WriteLiteral(" name=\"DiffWeekday[]\"");

WriteLiteral(" class=\"bootstrap-switch\"");

WriteLiteral(" id=\"isDiffSaturday\"");

WriteLiteral(" style=\"margin: 0; width: 20px;\"");

WriteLiteral(" value=\"true\"");

WriteLiteral(">\r\n                        <label");

WriteLiteral(" for=\"isDiffSunday\"");

WriteLiteral(">Sonntag</label>\r\n                        <input");

WriteLiteral(" type=\"checkbox\"");

WriteLiteral(" name=\"DiffWeekday[]\"");

WriteLiteral(" class=\"bootstrap-switch\"");

WriteLiteral(" id=\"isDiffSunday\"");

WriteLiteral(" style=\"margin: 0; width: 20px;\"");

WriteLiteral(" value=\"true\"");

WriteLiteral(">\r\n                    </div>\r\n                    <div");

WriteLiteral(" class=\"form-group\"");

WriteLiteral(">\r\n                        <label");

WriteLiteral(" for=\"timeDiffBackup\"");

WriteLiteral(">Zeitpunkt</label>\r\n                        <input");

WriteLiteral(" type=\"time\"");

WriteLiteral(" class=\"form-control\"");

WriteLiteral(" id=\"timeDiffBackup\"");

WriteLiteral(" name=\"timeDiffBackup\"");

WriteLiteral(">\r\n                    </div>\r\n                </form>\r\n            </div>\r\n        </div>\r\n    </div>\r\n    <div");

WriteLiteral(" class=\"col-md-6 col-lg-3\"");

WriteLiteral(">\r\n        <div");

WriteLiteral(" class=\"panel panel-syrato\"");

WriteLiteral(">\r\n            <div");

WriteLiteral(" class=\"panel-heading clickable\"");

WriteLiteral(">\r\n                <h3");

WriteLiteral(" class=\"panel-title\"");

WriteLiteral(">\r\n                    <span");

WriteLiteral(" class=\"mdi mdi-calendar-clock mdi-20px marginRight5\"");

WriteLiteral(" aria-hidden=\"true\"");

WriteLiteral("></span>\r\n                    Transaktionsprotokollsicherung\r\n                    <i");

WriteLiteral(" class=\"glyphicon glyphicon-chevron-up pull-right\"");

WriteLiteral(" aria-hidden=\"true\"");

WriteLiteral("></i>\r\n                </h3>\r\n            </div>\r\n            <div");

WriteLiteral(" class=\"panel-body\"");

WriteLiteral(">\r\n                <form");

// Transaction-log schedule. Its validator requires both ends of the time window and at least one
// checked weekday under TransWeekDay[].
WriteLiteral(" id=\"TransForm\"");

WriteLiteral(">\r\n                    <div");

WriteLiteral(" class=\"form-group\"");

WriteLiteral(">\r\n                        <label");

WriteLiteral(" for=\"isTransMonday\"");

WriteLiteral(">Montag</label>\r\n                        <input");

WriteLiteral(" type=\"checkbox\"");

WriteLiteral(" name=\"TransWeekDay[]\"");

WriteLiteral(" class=\"bootstrap-switch\"");

WriteLiteral(" id=\"isTransMonday\"");

WriteLiteral(" style=\"margin: 0; width: 20px;\"");

WriteLiteral(" value=\"true\"");

WriteLiteral(">\r\n                        <label");

WriteLiteral(" for=\"isTransTuesday\"");

WriteLiteral(">Dienstag</label>\r\n                        <input");

WriteLiteral(" type=\"checkbox\"");

WriteLiteral(" name=\"TransWeekDay[]\"");

WriteLiteral(" class=\"bootstrap-switch\"");

WriteLiteral(" id=\"isTransTuesday\"");

WriteLiteral(" style=\"margin: 0; width: 20px;\"");

WriteLiteral(" value=\"true\"");

WriteLiteral(">\r\n                        <label");

WriteLiteral(" for=\"isTransWednesday\"");

WriteLiteral(">Mittwoch</label>\r\n                        <input");

WriteLiteral(" type=\"checkbox\"");

WriteLiteral(" name=\"TransWeekDay[]\"");

WriteLiteral(" class=\"bootstrap-switch\"");

WriteLiteral(" id=\"isTransWednesday\"");

WriteLiteral(" style=\"margin: 0\"");

WriteLiteral(" value=\"true\"");

WriteLiteral(">\r\n                    </div>\r\n                    <div");

WriteLiteral(" class=\"form-group\"");

WriteLiteral(">\r\n                        <label");

WriteLiteral(" for=\"isTransThursday\"");

WriteLiteral(">Donnerstag</label>\r\n                        <input");

WriteLiteral(" type=\"checkbox\"");

WriteLiteral(" name=\"TransWeekDay[]\"");

WriteLiteral(" class=\"bootstrap-switch\"");

WriteLiteral(" id=\"isTransThursday\"");

WriteLiteral(" style=\"margin: 0; width: 20px;\"");

WriteLiteral(" value=\"true\"");

WriteLiteral(">\r\n                        <label");

WriteLiteral(" for=\"isTransFriday\"");

WriteLiteral(">Freitag</label>\r\n                        <input");

WriteLiteral(" type=\"checkbox\"");

WriteLiteral(" name=\"TransWeekDay[]\"");

WriteLiteral(" class=\"bootstrap-switch\"");

WriteLiteral(" id=\"isTransFriday\"");

WriteLiteral(" style=\"margin: 0; width: 20px;\"");

WriteLiteral(" value=\"true\"");

WriteLiteral(">\r\n                        <label");

WriteLiteral(" for=\"isTransSaturday\"");

WriteLiteral(">Samstag</label>\r\n                        <input");

WriteLiteral(" type=\"checkbox\"");

WriteLiteral(" name=\"TransWeekDay[]\"");

WriteLiteral(" class=\"bootstrap-switch\"");

WriteLiteral(" id=\"isTransSaturday\"");

WriteLiteral(" style=\"margin: 0; width: 20px;\"");

WriteLiteral(" value=\"true\"");

WriteLiteral(">\r\n                        <label");

WriteLiteral(" for=\"isTransSunday\"");

WriteLiteral(">Sonntag</label>\r\n                        <input");

WriteLiteral(" type=\"checkbox\"");

WriteLiteral(" name=\"TransWeekDay[]\"");

WriteLiteral(" class=\"bootstrap-switch\"");

WriteLiteral(" id=\"isTransSunday\"");

WriteLiteral(" style=\"margin: 0; width: 20px;\"");

WriteLiteral(" value=\"true\"");

WriteLiteral(">\r\n                    </div>\r\n                    <div");

WriteLiteral(" class=\"form-group\"");

WriteLiteral(">\r\n                        <label");

// The label points at the start field only, while the two time inputs below together form the
// window in which log backups run.
WriteLiteral(" for=\"timeTransFrom\"");

WriteLiteral(">Uhrzeit von-bis</label>\r\n                        <div");

WriteLiteral(" class=\"form-group\"");

WriteLiteral(">\r\n                            <input");

WriteLiteral(" type=\"time\"");

WriteLiteral(" class=\"bootstrap-switch\"");

// The start and end times are posted as TimeTransFrom and TimeTransTo. The page does not check
// that the start comes before the end.
WriteLiteral(" id=\"timeTransFrom\"");

WriteLiteral(" name=\"timeTransFrom\"");

WriteLiteral(">\r\n                            <input");

WriteLiteral(" type=\"time\"");

WriteLiteral(" class=\"bootstrap-switch\"");

WriteLiteral(" id=\"timeTransTo\"");

WriteLiteral(" name=\"timeTransTo\"");

WriteLiteral(">\r\n                        </div>\r\n                    </div>\r\n                    <div");

WriteLiteral(" class=\"form-group\"");

WriteLiteral(">\r\n                        <label");

WriteLiteral(" for=\"TransPeriod\"");

WriteLiteral(">Interval</label>\r\n                        <select");

WriteLiteral(" class=\"form-control\"");

// Interval between log backups, in minutes. fillFields selects the option whose value equals
// TransPeriod. A stored value that matches none of the options leaves the select with no choice
// made.
WriteLiteral(" id=\"TransPeriod\"");

WriteLiteral(" name=\"TransPeriod\"");

WriteLiteral(">\r\n                            <option");

WriteLiteral(" name=\"15Minutes\"");

// The option value is what Save posts as TransPeriod, so the string 15, 30 or 60 reaches the
// server rather than the label text.
WriteLiteral(" value=\"15\"");

WriteLiteral(">15 Minuten</option>\r\n                            <option");

WriteLiteral(" name=\"30Minutes\"");

WriteLiteral(" value=\"30\"");

WriteLiteral(">30 Minuten</option>\r\n                            <option");

WriteLiteral(" name=\"60Minutes\"");

WriteLiteral(" value=\"60\"");

WriteLiteral(">60 Minuten</option>\r\n                        </select>\r\n                    </div>\r\n                </form>\r\n            </div>\r\n        </div>\r\n    </div>\r\n</div>\r\n<div");

WriteLiteral(" class=\"row\"");

WriteLiteral(">\r\n    <div");

WriteLiteral(" class=\"col-xs-12 col-sm-8 col-md-6 col-lg-6\"");

WriteLiteral(">\r\n        <div");

WriteLiteral(" class=\"panel panel-syrato\"");

WriteLiteral(">\r\n            <div");

WriteLiteral(" class=\"panel-heading clickable\"");

WriteLiteral(">\r\n                <h3");

WriteLiteral(" class=\"panel-title\"");

WriteLiteral(">\r\n                    <span");

WriteLiteral(" class=\"mdi mdi-database-minus marginRight5\"");

WriteLiteral(" aria-hidden=\"false\"");

WriteLiteral("></span>\r\n                    Datenbanken die gesichert werden\r\n                    <i");

WriteLiteral(" class=\"glyphicon glyphicon-chevron-up pull-right\"");

WriteLiteral(" aria-hidden=\"false\"");

WriteLiteral("></i>\r\n                </h3>\r\n            </div>\r\n            <div");

WriteLiteral(" class=\"panel-body\"");

WriteLiteral(">\r\n                <div");

WriteLiteral(" class=\"row\"");

WriteLiteral(">\r\n                    <div");

WriteLiteral(" class=\"col-lg-12\"");

WriteLiteral(">\r\n                        <div");

WriteLiteral(" class=\"table-responsive\"");

WriteLiteral(">\r\n                            <table");

// Filled by the exceptionTable DataTable in the script, with one row per database. Its row data is
// edited in place by the checkbox handler and sent back whole as Exceptions on save.
WriteLiteral(" id=\"exceptionTable\"");

WriteLiteral(" class=\"table vertical-middle\"");

WriteLiteral(" style=\"width: 100%\"");

WriteLiteral("></table>\r\n                        </div>\r\n                    </div>\r\n                </div>\r\n            </div>\r\n        </div>\r\n    </div>\r\n    <div");

WriteLiteral(" class=\"col-xs-12 col-sm-8 col-md-6 col-lg-6\"");

WriteLiteral(">\r\n        <div");

WriteLiteral(" class=\"panel panel-syrato\"");

WriteLiteral(">\r\n            <div");

WriteLiteral(" class=\"panel-heading clickable\"");

WriteLiteral(">\r\n                <h3");

WriteLiteral(" class=\"panel-title\"");

WriteLiteral(">\r\n                    <span");

WriteLiteral(" class=\"mdi mdi-email marginRight5\"");

WriteLiteral(" aria-hidden=\"true\"");

WriteLiteral("></span>\r\n                    Benachrichtigung\r\n                    <i");

WriteLiteral(" class=\"glyphicon glyphicon-chevron-up pull-right\"");

WriteLiteral(" aria-hidden=\"true\"");

WriteLiteral("></i>\r\n                </h3>\r\n            </div>\r\n            <div");

WriteLiteral(" class=\"panel-body\"");

WriteLiteral(">\r\n                <div");

WriteLiteral(" class=\"row\"");

WriteLiteral(">\r\n                    <div");

WriteLiteral(" class=\"col-xs-12\"");

WriteLiteral(">\r\n                        <form");

// Notification settings. The validator only checks the format of the two addresses, so either one
// may stay empty.
WriteLiteral(" id=\"SignalisationForm\"");

WriteLiteral(" style=\"margin-top: 10px;\"");

WriteLiteral(">\r\n                            <div");

WriteLiteral(" class=\"form-group\"");

WriteLiteral(">\r\n                                <label");

WriteLiteral(" for=\"eMailFailure\"");

WriteLiteral(">E-Mail-Adresse für fehlgeschlagene Sicherungen</label>\r\n                                <input");

// The email input type lets the browser offer address entry. The actual check that blocks Save is
// the email rule of the SignalisationForm validator.
WriteLiteral(" type=\"email\"");

WriteLiteral(" class=\"form-control\"");

WriteLiteral(" id=\"eMailFailure\"");

WriteLiteral(" name=\"eMailFailure\"");

WriteLiteral(">\r\n                            </div>\r\n                            <div");

WriteLiteral(" class=\"form-group\"");

WriteLiteral(">\r\n                                <label");

WriteLiteral(" for=\"eMailSuccess\"");

WriteLiteral(">E-Mail-Adresse für erfolgreiche Sicherungen</label>\r\n                                <input");

WriteLiteral(" type=\"email\"");

WriteLiteral(" class=\"form-control\"");

WriteLiteral(" id=\"eMailSuccess\"");

WriteLiteral(" name=\"eMailSuccess\"");

WriteLiteral(">\r\n                            </div>\r\n                            <div");

WriteLiteral(" class=\"form-group\"");

WriteLiteral(">\r\n                                <input");

WriteLiteral(" type=\"checkbox\"");

// These three switches map to SendEmailWhenFullBackupSuccessful, SendEmailWhenLogBackupSuccessful
// and SendEmailWhenDiffBackupSuccessful on load and on save.
WriteLiteral(" name=\"isFullBackupSuccessful\"");

WriteLiteral(" class=\"bootstrap-switch\"");

WriteLiteral(" id=\"isFullBackupSuccessful\"");

WriteLiteral(" style=\"margin: 0\"");

WriteLiteral(" value=\"true\"");

WriteLiteral(">\r\n                                <label");

WriteLiteral(" for=\"isFullBackupSuccessful\"");

WriteLiteral(">Bei erfolgreicher vollständiger Sicherung benachrichtigen</label>\r\n                            </div>\r\n                            <div");

WriteLiteral(" class=\"form-group\"");

WriteLiteral(">\r\n                                <input");

WriteLiteral(" type=\"checkbox\"");

WriteLiteral(" name=\"isTransBackupSuccessful\"");

WriteLiteral(" class=\"bootstrap-switch\"");

WriteLiteral(" id=\"isTransBackupSuccessful\"");

WriteLiteral(" style=\"margin: 0\"");

WriteLiteral(" value=\"true\"");

WriteLiteral(">\r\n                                <label");

WriteLiteral(" for=\"isTransBackupSuccessful\"");

WriteLiteral(">Bei erfolgreicher Transaktionsprotokollsicherung benachrichtigen</label>\r\n                            </div>\r\n                            <div");

WriteLiteral(" class=\"form-group\"");

WriteLiteral(">\r\n                                <input");

WriteLiteral(" type=\"checkbox\"");

WriteLiteral(" name=\"isDiffBackupSuccessful\"");

WriteLiteral(" class=\"bootstrap-switch\"");

WriteLiteral(" id=\"isDiffBackupSuccessful\"");

WriteLiteral(" style=\"margin: 0\"");

WriteLiteral(" value=\"true\"");

WriteLiteral(">\r\n                                <label");

WriteLiteral(" for=\"isDiffBackupSuccessful\"");

WriteLiteral(">Bei erfolgreicher differenziellen Sicherung benachrichtigen</label>\r\n                            </div>\r\n                        </form>\r\n                    </div>\r\n                </div>\r\n            </div>\r\n        </div>\r\n    </div>\r\n</div>\r\n<div");

WriteLiteral(" class=\"row\"");

WriteLiteral(">\r\n    <div");

WriteLiteral(" class=\"panel panel-syrato\"");

WriteLiteral(">\r\n        <div");

WriteLiteral(" class=\"panel-body\"");

WriteLiteral(">\r\n            <button");

// The click handler runs the form checks and only then opens the confirmation dialog. The settings
// are posted from the dialog's confirm button, not from here.
WriteLiteral(" id=\"save\"");

WriteLiteral(" data-action=\"add\"");

WriteLiteral(" type=\"button\"");

WriteLiteral(" class=\"btn btn-primary\"");

WriteLiteral("><span");

WriteLiteral(" class=\"mdi mdi-content-save marginRight5\"");

WriteLiteral("></span>Speichern</button>\r\n        </div>\r\n    </div>\r\n</div>\r\n\r\n<div");

WriteLiteral(" class=\"row\"");

WriteLiteral(">\r\n    <div");

WriteLiteral(" class=\"col-xs-12\"");

WriteLiteral(">\r\n        <div");

WriteLiteral(" class=\"panel panel-syrato\"");

WriteLiteral(">\r\n            <div");

// panel-collapsed together with the down chevron and the hidden body below makes this panel start
// closed.
WriteLiteral(" class=\"panel-heading clickable panel-collapsed\"");

WriteLiteral(">\r\n                <h3");

WriteLiteral(" class=\"panel-title\"");

WriteLiteral(">\r\n                    <span");

WriteLiteral(" class=\"mdi mdi-desktop-tower mdi-20px marginRight5\"");

WriteLiteral(" aria-hidden=\"true\"");

WriteLiteral("></span>\r\n                    Letzte Datensicherung\r\n                    <i");

WriteLiteral(" class=\"glyphicon glyphicon-chevron-down pull-right\"");

WriteLiteral(" aria-hidden=\"true\"");

WriteLiteral("></i>\r\n                </h3>\r\n            </div>\r\n            <div");

WriteLiteral(" class=\"panel-body\"");

// The body starts hidden. The information table inside is still set up and filled on page load.
WriteLiteral(" style=\"display: none;\"");

WriteLiteral(">\r\n                <div");

WriteLiteral(" class=\"row\"");

WriteLiteral(">\r\n                    <div");

WriteLiteral(" class=\"col-lg-12\"");

WriteLiteral(">\r\n                        <div");

WriteLiteral(" class=\"table-responsive\"");

WriteLiteral(">\r\n                            <table");

// Target of the informationTable DataTable, which lists the last full, differential and log backup
// times per database.
WriteLiteral(" id=\"informationTable\"");

WriteLiteral(" class=\"table vertical-middle\"");

WriteLiteral(" style=\"width: 100%\"");

WriteLiteral("></table>\r\n                        </div>\r\n                    </div>\r\n                </div>\r\n            </div>\r\n        </div>\r\n    </div>\r\n</div>\r\n\r\n<div");

WriteLiteral(" class=\"row\"");

WriteLiteral(">\r\n    <div");

WriteLiteral(" class=\"col-xs-12\"");

WriteLiteral(">\r\n        <div");

WriteLiteral(" class=\"panel panel-syrato\"");

WriteLiteral(">\r\n            <div");

WriteLiteral(" class=\"panel-heading clickable panel-collapsed\"");

WriteLiteral(">\r\n                <h3");

WriteLiteral(" class=\"panel-title\"");

WriteLiteral(">\r\n                    <span");

WriteLiteral(" class=\"mdi mdi-desktop-tower mdi-20px marginRight5\"");

WriteLiteral(" aria-hidden=\"true\"");

WriteLiteral("></span>\r\n                    Log\r\n                    <i");

WriteLiteral(" class=\"glyphicon glyphicon-chevron-down pull-right\"");

WriteLiteral(" aria-hidden=\"true\"");

WriteLiteral("></i>\r\n                </h3>\r\n            </div>\r\n            <div");

WriteLiteral(" class=\"panel-body\"");

WriteLiteral(" style=\"display: none;\"");

WriteLiteral(">\r\n                <div");

WriteLiteral(" class=\"row\"");

WriteLiteral(">\r\n                    <div");

WriteLiteral(" class=\"col-xs-12\"");

WriteLiteral(">\r\n                        <div");

WriteLiteral(" class=\"table-responsive\"");

WriteLiteral(">\r\n                            <table");

// Target of the log DataTable. Its rows come from GetSqlMaintenanceLogEntries and are shown newest
// first.
WriteLiteral(" id=\"logTable\"");

WriteLiteral(" class=\"table hand\"");

WriteLiteral(" style=\"width: 100%\"");

WriteLiteral("></table>\r\n                        </div>\r\n                    </div>\r\n                </div>\r\n            </div>\r\n        </div>\r\n    </div>\r\n</div>\r\n\r\n<div");

WriteLiteral(" class=\"modal bootstrap-dialog type-primary fade\"");

// Confirmation dialog opened by Save once all forms pass. Only its confirm button sends the
// settings to the server.
WriteLiteral(" id=\"confirmSaveModal\"");

// A static backdrop and a disabled keyboard mean a click outside the dialog or the Escape key does
// not close it. Only the buttons and the close cross do.
WriteLiteral(" data-backdrop=\"static\"");

WriteLiteral(" data-keyboard=\"false\"");

WriteLiteral(">\r\n    <div");

WriteLiteral(" class=\"modal-dialog modal-lg\"");

WriteLiteral(">\r\n        <div");

WriteLiteral(" class=\"modal-content\"");

WriteLiteral(">\r\n            <div");

WriteLiteral(" class=\"modal-header\"");

WriteLiteral(">\r\n                <button");

WriteLiteral(" type=\"button\"");

WriteLiteral(" class=\"close\"");

WriteLiteral(" data-dismiss=\"modal\"");

WriteLiteral(" aria-hidden=\"true\"");

WriteLiteral(">&times;</button>\r\n                <h4");

WriteLiteral(" class=\"modal-title green\"");

WriteLiteral(" style=\"color: white\"");

WriteLiteral("><span");

WriteLiteral(" class=\"mdi mdi-account\"");

WriteLiteral(" style=\"color: white\"");

WriteLiteral("></span> Bitte bestätigen </h4>\r\n            </div>\r\n            <div");

WriteLiteral(" class=\"modal-body\"");

WriteLiteral(">\r\n                <div");

WriteLiteral(" class=\"bootstrap-dialog-message\"");

WriteLiteral(">Das Speichern kann Optimierungen auf dem Datenbankserver auslösen.</div>\r\n                <div");

WriteLiteral(" class=\"bootstrap-dialog-message\"");

WriteLiteral(">Dies kann einige Zeit in Anspruch nehmen und zu Last auf dem Datenbankserver führen.</div>\r\n\r\n            </div>\r\n            <div");

WriteLiteral(" class=\"modal-footer\"");

WriteLiteral(">\r\n                <button");

// Its handler hides the dialog and then builds and posts the settings object from the current
// field values.
WriteLiteral(" id=\"confirmSaveButton\"");

WriteLiteral(" type=\"button\"");

WriteLiteral(" class=\"btn btn-primary btn-raised\"");

WriteLiteral("><span");

WriteLiteral(" class=\"mdi mdi-content-save marginRight5\"");

WriteLiteral("></span>Speichern</button>\r\n                <button");

// Only hides the dialog. The fields and the table edits stay as they are, so Save can be pressed
// again.
WriteLiteral(" id=\"cancelSaveButton\"");

WriteLiteral(" type=\"button\"");

WriteLiteral(" class=\"btn btn-default btn-raised\"");

WriteLiteral("><span");

WriteLiteral(" class=\"mdi mdi-close-circle marginRight5\"");

WriteLiteral("></span>Abbrechen</button>\r\n            </div>\r\n        </div>\r\n    </div>\r\n</div>\r\n\r\n");

            // Registers the scripts section for the layout to render, and the lambda writes its
            // content when the layout asks for it. The layout therefore controls where the script
            // lands, which matters because the script uses jQuery, DataTables, moment, jQuery
            // Validate and BootstrapDialog.
            DefineSection("scripts", () => {

WriteLiteral("\r\n    <script");

WriteLiteral(" type=\"text/javascript\"");

// Everything inside runs after the DOM is ready, because the tables and forms it binds to are
// written above. Setting invalidDate to an empty string for the current moment locale makes the
// date renderers show nothing, instead of an error text, for dates moment cannot parse, such as
// missing backup times.
WriteLiteral(">\r\n        $(document).ready(function() {\r\n            var $backupLoading = $(\"#backupLoading\");\r\n            moment.updateLocale(moment.locale(), { invalidDate: \"\" });\r\n\r\n\r\n            $(\"#logTable\").DataTable({\r\n                language: { url: \"");

// Url.Content resolves the ~ path against the application root, so the German DataTables language
// file is found even when the site runs under a virtual directory.
Write(Url.Content("~/Content/DataTables/German.json"));

// In the lengthMenu, -1 is the DataTables value for showing every row and is labelled Alle.
// stateSave keeps the log table's paging, order and search in browser storage between visits.
WriteLiteral("\" },\r\n                lengthMenu: [[5, 10, 25, 50, -1], [5, 10, 25, 50, \"Alle\"]],\r\n  " +
"              dataSrc: \"\",\r\n                processing: true,\r\n                stateSave" +
": true,\r\n                ajax: function(data, callback, settings) {\r\n                " +
"    $.post(\"");

// Url.Action builds the route to GetSqlMaintenanceLogEntries on the SqlMaintenance controller.
// Write HTML-encodes the URL as it goes into the JavaScript string.
Write(Url.Action("GetSqlMaintenanceLogEntries", "SqlMaintenance"));

// Setting sAjaxDataProp to an empty string makes DataTables treat the value passed to callback as
// the row array itself. A response with Success false yields an empty table rather than an error.
// The Time column, index 2, uses the German moment renderer and is also the default sort, so order
// [2, 'desc'] puts the newest entry first.
WriteLiteral("\", {})\r\n                        .done(function(response) {\r\n                     " +
"       if (response.Success === true) {\r\n                                sett" +
"ings.sAjaxDataProp = \"\";\r\n                                callback(response" +
".Object);\r\n                            } else {\r\n                              " +
"  settings.sAjaxDataProp = \"\";\r\n                                callback([])" +
";\r\n                            }\r\n                        });\r\n            " +
"    },\r\n                columns:\r\n                [\r\n                    { " +
"data: \"Type\", title: \"Art\", width: \"10%\" },\r\n                    { data: \"" +
"DatabaseName\", title: \"Datenbank\", width: \"10%\" },\r\n                    { d" +
"ata: \"Time\", title: \"Zeit\", width: \"10%\" },\r\n                    { data: " +
"\"Message\", title: \"Meldung\", width: \"70%\" }\r\n                ],\r\n                " +
"columnDefs: [\r\n                    {\r\n                        targets: 2,\r\n      " +
"                  render: $.fn.dataTable.render.momentDateTimeDe()\r\n            " +
"        }\r\n                ],\r\n                order: [2, \'desc\']\r\n           " +
" });\r\n\r\n\r\n            var exceptionTable = $(\"#exceptionTable\").DataTable({\r\n  " +
"              language: { url: \"");

// Same language file as the log table.
Write(Url.Content("~/Content/DataTables/German.json"));

// This table has stateSave off, so every visit starts with the default order by the second column,
// Rechner. This matters because the table's row data also carries the user's unsaved backup
// choices.
WriteLiteral("\" },\r\n                lengthMenu: [[5, 10, 25, 50, -1], [5, 10, 25, 50, \"Alle\"]],\r\n  " +
"              dataSrc: \"\",\r\n                processing: true,\r\n                stateSave" +
": false,\r\n                ajax: function(data, callback, settings) {\r\n                " +
"    $.post(\"");

// Rows come from GetSqlMaintenanceDatabaseExceptions. Each row's fields, including Selectable and
// MakeBackup, are posted back unchanged apart from edits to MakeBackup.
Write(Url.Action("GetSqlMaintenanceDatabaseExceptions", "SqlMaintenance"));

// The MakeBackup checkbox appears only for display. Sorting still uses the raw value, and
// rowCallback reapplies data.MakeBackup on every draw, so the state survives paging. A click
// writes to the row data when Selectable is set and otherwise forces the box back on. The switch
// button posts the row to switchRecoveryModelToSimpleAction only while MakeBackup is false, which
// already counts an unsaved uncheck, and then reloads the table. loadSetting is a hoisted function
// declaration, so calling it here before its text works.
WriteLiteral(@""", {})
                        .done(function(response) {
                            if (response.Success === true) {
                                settings.sAjaxDataProp = """";
                                callback(response.Object);
                            } else {
                                settings.sAjaxDataProp = """";
                                callback([]);
                            }
                        });
                },
                columns:
                [
                    {
                        data: ""MakeBackup"",
                        render: function(data, type, row) {
                            if (type === 'display') {
                                return '<input type=""checkbox"" class=""editor-active"">';
                            }
                            return data;
                        },
                        className: ""dt-body-center"",
                        orderable: true,
                        title:
                            ""<span class='mdi mdi-database' data-toggle='tooltip' title='Datensicherung erstellen'></span>"",
                    },
                    { data: ""Hostname"", title: ""Rechner"" },
                    { data: ""Instance"", title: ""Instanz"" },
                    { data: ""DatabaseName"", title: ""Datenbank"" },
                    { data: ""RecoveryModel"", title: ""Wiederherstellungsmodell"" },
                    {
                        data: null,
                        title: """",
                        searchable: false,
                        orderable: false,
                        visible: true,
                        className:
                            'text-right',
                        defaultContent:
                            ""<button type='button' class='btn btn-primary switchModel'><span class='mdi mdi-table-edit' data-toggle='tooltip' title='Wiederherstellungsmodell auf einfach stellen'></span></button>""
                    }
                ],
                rowCallback: function(row, data) {
                    $('input.editor-active', row).prop('checked', data.MakeBackup);
                },
                order: [1, 'asc']
            });

            $('#exceptionTable tbody').on('click',
                '.switchModel',
                function () {
                    if ($(""#exceptionTable"").DataTable().rows($(this).closest(""tr"")).data()[0].MakeBackup === false) {
                        var databaseInfo = $(""#exceptionTable"").DataTable().rows($(this).closest(""tr"")).data()[0];
                        $.post(window.switchRecoveryModelToSimpleAction, databaseInfo)
                            .done(function(response) {
                                if (response.Success === false) {
                                    BootstrapDialog.alert(""Wiederherstellungsmodell konnten nicht geändert werden. \n"" +
                                        response.ErrorMessage);
                                } else {
                                    BootstrapDialog.alert(""Wiederherstellungsmodell wurde geändert."");
                                    exceptionTable.ajax.reload(null, false);
                                }
                            }).fail(function(xhr, status, error) {
                                BootstrapDialog.alert(error);
                            });
                    } else {
                        BootstrapDialog.alert(""Für Datenbanken, deren Sicherung mit dem SELLEZO gemacht werden, kann das Wiederherstellungsmodell nicht geändert werden.\n"");
                    }
                });

            $('#exceptionTable').on('click',
                'input[type=""checkbox""]',
                function() {
                    if ($(""#exceptionTable"").DataTable().rows($(this).closest(""tr"")).data()[0].Selectable) {
                        $(""#exceptionTable"").DataTable().rows($(this).closest(""tr"")).data()[0].MakeBackup =
                            this.checked;
                    } else {
                        this.checked = true;
                    }

                });

            loadSetting();


            $(""#informationTable"").DataTable({
                language: { url: """);

// Same language file as the other tables.
Write(Url.Content("~/Content/DataTables/German.json"));

// stateSave is on here as for the log table, so the saved order and page length override the
// defaults on later visits.
WriteLiteral("\" },\r\n                lengthMenu: [[5, 10, 25, 50, -1], [5, 10, 25, 50, \"Alle\"]],\r\n  " +
"              dataSrc: \"\",\r\n                processing: true,\r\n                stateSave" +
": true,\r\n                ajax: function(data, callback, settings) {\r\n                " +
"    $.post(\"");

// Rows come from GetSqlMaintenanceInformations. Columns 4 to 6 hold backup dates and pass through
// the German moment renderer, which shows empty cells for missing dates.
Write(Url.Action("GetSqlMaintenanceInformations", "SqlMaintenance"));

// fillFields maps each settings property to its field. Times go through toTime, so {Hours: 2,
// Minutes: 5} becomes "02:05", and strings or null pass through unchanged. Save evaluates the
// forms with && and stops at the first invalid one, so only that form shows errors. Confirm posts
// the fields as strings and booleans, with Exceptions from every table row, and jQuery
// form-encodes the nested array. It then reloads the table while keeping the page. Defaults are
// only displayed until Save is pressed.
WriteLiteral(@""", {})
                        .done(function(response) {
                            if (response.Success === true) {
                                settings.sAjaxDataProp = """";
                                callback(response.Object);
                            } else {
                                settings.sAjaxDataProp = """";
                                callback([]);
                            }
                        });
                },
                columns:
                [
                    {
                        data: ""NoRecentBackup"",
                        title:
                            ""<span class='mdi mdi-desktop-tower' data-toggle='tooltip' title='Keine aktuelle Datensicherung'></span>"",
                        render: function(data, type, row) {
                            if (type === 'display') {
                                return '<input type=""checkbox"" class=""editor-active"" disabled=""disabled"">';
                            }
                            return data;
                        },
                        className: ""dt-body-center"",
                        orderable: true
                    },
                    { data: ""HostName"", title: ""Rechner"" },
                    { data: ""Instance"", title: ""Instanz"" },
                    { data: ""DatabaseName"", title: ""Datenbank"" },
                    { data: ""LastBackupDiffential"", title: ""Differenzielle Sicherung"" },
                    { data: ""LastBackupFull"", title: ""Vollständige Sicherung"" },
                    { data: ""LastBackupLog"", title: ""Transaktionsprotokollsicherung"" },
                    { data: ""BackupPath"", title: ""Pfad Datensicherung auf dem SQL Server"" }
                ],
                columnDefs: [
                    {
                        targets: 4,
                        render: $.fn.dataTable.render.momentDateTimeDe()
                    },
                    {
                        targets: 5,
                        render: $.fn.dataTable.render.momentDateTimeDe()
                    },
                    {
                        targets: 6,
                        render: $.fn.dataTable.render.momentDateTimeDe()
                    }
                ],
                rowCallback: function(row, data) {
                    $('input.editor-active', row).prop('checked', data.NoRecentBackup);
                },
                order: [1, 'asc']
            });


            function loadSetting() {
                $.post(window.getSqlMaintenanceSettingsAction)
                    .done(function(response) {
                        $backupLoading.removeClass(""loading5dots-container"");
                        if (response.Success === true) {
                            fillFields(response.Object);
                        } else {
                            BootstrapDialog.alert(""Einstellungen konnten nicht geladen werden."" +
                                response.ErrorMessage);
                        }
                    });
            }

            // The controller sends each time as a serialized TimeSpan; the time inputs take HH:mm.
            function toTime(t) { return t && t.Hours !== undefined ? moment({ hour: t.Hours, minute: t.Minutes }).format(""HH:mm"") : t; }

            function fillFields(setting) {
                $(""#isBackupActive"").prop('checked', setting.IsBackupActive);
                $(""#cleanupTime"").val(setting.CleanupTimeWeeks);
                $(""#commandTimeout"").val(setting.CommandTimeout);
               // $(""#FullWeekDay"").val(setting.FullWeekDay);
                $(""#isFullMonday"").prop('checked', setting.IsFullMonday);
                $(""#isFullTuesday"").prop('checked', setting.IsFullTuesday);
                $(""#isFullWednesday"").prop('checked', setting.IsFullWednesday);
                $(""#isFullThursday"").prop('checked', setting.IsFullThursday);
                $(""#isFullFriday"").prop('checked', setting.IsFullFriday);
                $(""#isFullSaturday"").prop('checked', setting.IsFullSaturday);
                $(""#isFullSunday"").prop('checked', setting.IsFullSunday);
                $(""#timeFullBackup"").val(toTime(setting.TimeFullBackup));

                $(""#isDiffMonday"").prop('checked', setting.IsDiffMonday);
                $(""#isDiffTuesday"").prop('checked', setting.IsDiffTuesday);
                $(""#isDiffWednesday"").prop('checked', setting.IsDiffWednesday);
                $(""#isDiffThursday"").prop('checked', setting.IsDiffThursday);
                $(""#isDiffFriday"").prop('checked', setting.IsDiffFriday);
                $(""#isDiffSaturday"").prop('checked', setting.IsDiffSaturday);
                $(""#isDiffSunday"").prop('checked', setting.IsDiffSunday);
                $(""#timeDiffBackup"").val(toTime(setting.TimeDiffBackup));

                $(""#isTransMonday"").prop('checked', setting.IsTransMonday);
                $(""#isTransTuesday"").prop('checked', setting.IsTransTuesday);
                $(""#isTransWednesday"").prop('checked', setting.IsTransWednesday);
                $(""#isTransThursday"").prop('checked', setting.IsTransThursday);
                $(""#isTransFriday"").prop('checked', setting.IsTransFriday);
                $(""#isTransSaturday"").prop('checked', setting.IsTransSaturday);
                $(""#isTransSunday"").prop('checked', setting.IsTransSunday);

                $(""#timeTransFrom"").val(toTime(setting.TimeTransFrom));
                $(""#timeTransTo"").val(toTime(setting.TimeTransTo));
                $(""#TransPeriod"").val(setting.TransPeriod);

                $(""#eMailFailure"").val(setting.EmailForFailedBackups);
                $(""#eMailSuccess"").val(setting.EmailForSuccessfulBackups);
                $(""#isFullBackupSuccessful"").prop('checked', setting.SendEmailWhenFullBackupSuccessful);
                $(""#isDiffBackupSuccessful"").prop('checked', setting.SendEmailWhenDiffBackupSuccessful);
                $(""#isTransBackupSuccessful"").prop('checked', setting.SendEmailWhenLogBackupSuccessful);
            }


            var validatorCleanup = $(""#CleanupForm"").validate({
                rules: {
                    cleanupTime: { number: true, min: 0, required: true }
                },
                messages: {
                    ""cleanupTime"": ""Nur Werte größer gleich 0 sind zulässig.""
                }
            });

            var validatorCommandTimeout = $(""#CommandTimeoutForm"").validate({
                rules: {
                    commandTimeout: { number: true, min: 0, required: true }
                },
                messages: {
                    ""commandTimeout"": ""Nur Werte größer gleich 0 sind zulässig.""
                }
            });

            var validatorFull = $(""#FullForm"").validate({
                rules: {
                    timeFullBackup: { required: true },
                    ""FullWeekDay[]"": { required: true, minlength: 1 }
                },
                messages: {
                    ""FullWeekDay[]"": ""Bitte wählen Sie mindestens einen Wochentag aus.""
                }
                
            });

            var validatorTrans = $(""#TransForm"").validate({
                rules: {
                    timeTransFrom: { required: true },
                    timeTransTo: { required: true },
                    ""TransWeekDay[]"": { required: true, minlength: 1 }
                },
                messages: {
                    ""TransWeekDay[]"": ""Bitte wählen Sie mindestens einen Wochentag aus.""
                }
            });


           

            var validatorSignalisation = $(""#SignalisationForm"").validate({
                rules: {
                    eMailFailure: { email: true },
                    eMailSuccess: { email: true }
                }
            });


            $(""#save"").click(function() {
                if ($(""#FullForm"").valid() &&
                    $(""#TransForm "").valid() &&
                    $(""#DiffForm"").valid() &&
                    $(""#CleanupForm"").valid() &&
                    $(""#CommandTimeoutForm"").valid() &&
                    $(""#SignalisationForm"").valid()) {
                    validatorTrans.resetForm();
                    validatorFull.resetForm();
                    validatorSignalisation.resetForm();
                    validatorCleanup.resetForm();
                    validatorCommandTimeout.resetForm();

                    $('#confirmSaveModal').modal('toggle');
                }
            });

            $(""#confirmSaveButton"").click(function() {
                $('#confirmSaveModal').modal('hide');
                const exceptions = exceptionTable.rows().data().toArray();

                const settings = {
                    IsBackupActive: $(""#isBackupActive"").prop('checked'),
                    CleanupTimeWeeks: $(""#cleanupTime"").prop('value'),
                    CommandTimeout: $(""#commandTimeout"").prop('value'),
                    //FullWeekDay: $(""#FullWeekDay"").prop('value'),
                    IsFullMonday: $(""#isFullMonday"").prop('checked'),
                    IsFullTuesday: $(""#isFullTuesday"").prop('checked'),
                    IsFullWednesday: $(""#isFullWednesday"").prop('checked'),
                    IsFullThursday: $(""#isFullThursday"").prop('checked'),
                    IsFullFriday: $(""#isFullFriday"").prop('checked'),
                    IsFullSaturday: $(""#isFullSaturday"").prop('checked'),
                    IsFullSunday: $(""#isFullSunday"").prop('checked'),
                    TimeFullBackup: $(""#timeFullBackup"").prop('value'),
                    IsDiffMonday: $(""#isDiffMonday"").prop('checked'),
                    IsDiffTuesday: $(""#isDiffTuesday"").prop('checked'),
                    IsDiffWednesday: $(""#isDiffWednesday"").prop('checked'),
                    IsDiffThursday: $(""#isDiffThursday"").prop('checked'),
                    IsDiffFriday: $(""#isDiffFriday"").prop('checked'),
                    IsDiffSaturday: $(""#isDiffSaturday"").prop('checked'),
                    IsDiffSunday: $(""#isDiffSunday"").prop('checked'),
                    TimeDiffBackup: $(""#timeDiffBackup"").prop('value'),
                    IsTransMonday: $(""#isTransMonday"").prop('checked'),
                    IsTransTuesday: $(""#isTransTuesday"").prop('checked'),
                    IsTransWednesday: $(""#isTransWednesday"").prop('checked'),
                    IsTransThursday: $(""#isTransThursday"").prop('checked'),
                    IsTransFriday: $(""#isTransFriday"").prop('checked'),
                    IsTransSaturday: $(""#isTransSaturday"").prop('checked'),
                    IsTransSunday: $(""#isTransSunday"").prop('checked'),
                    TimeTransFrom: $(""#timeTransFrom"").prop('value'),
                    TimeTransTo: $(""#timeTransTo"").prop('value'),
                    TransPeriod: $(""#TransPeriod"").prop('value'),
                    EmailForFailedBackups: $(""#eMailFailure"").prop('value'),
                    EmailForSuccessfulBackups: $(""#eMailSuccess"").prop('value'),
                    SendEmailWhenFullBackupSuccessful: $(""#isFullBackupSuccessful"").prop('checked'),
                    SendEmailWhenDiffBackupSuccessful: $(""#isDiffBackupSuccessful"").prop('checked'),
                    SendEmailWhenLogBackupSuccessful: $(""#isTransBackupSuccessful"").prop('checked'),
                    Exceptions: exceptions
                };
                $.post(window.saveSqlMaintenanceSettingsAction, settings)
                    .done(function(response) {
                        if (response.Success === false) {
                            BootstrapDialog.alert(""Einstellungen konnten nicht gespeichert werden."" +
                                response.ErrorMessage);
                        } else {
                            BootstrapDialog.alert(""Einstellungen wurden gespeichert."");
                            exceptionTable.ajax.reload(null, false);
                        }
                    }).fail(function(xhr, status, error) {
                        BootstrapDialog.alert(error);
                    });
            });

            $(""#cancelSaveButton"").click(function() {
                $('#confirmSaveModal').modal('hide');
            });


            $(""#loadDefault"").click(function() {
                BootstrapDialog.confirm('Möchten Sie wirklich die Standardeinstellungen laden?' +
                    ' Dabei gehen Ihre getroffenen Einstellungen verloren.',
                    function(result) {
                        if (result) {
                            $backupLoading.addClass(""loading5dots-container"");
                            $.post(window.getDefaultSqlMaintenanceSettings)
                                .done(function(response) {
                                    $(""#backupLoading"").removeClass(""loading5dots-container"");
                                    if (response.Success === true) {
                                        validatorTrans.resetForm();
                                        //validatorDiff.resetForm();
                                        validatorFull.resetForm();
                                        fillFields(response.Object);
                                    } else {
                                        BootstrapDialog.alert(""Standardeinstellungen konnten nicht geladen werden."" +
                                            response.ErrorMessage);
                                    }
                                });
                        }
                    }
                );
            });


        });
    </script>
");

            });
        }
    }
}
