/*
 * Renders a script element that declares one JavaScript variable per server endpoint, each holding
 * the URL that MVC routing builds from an action name and a controller name. Execute alternates
 * two calls. WriteLiteral emits the fixed script text: each closing quote and semicolon, then the
 * next var declaration and its opening quote. Write emits the URL from Url.Action between those
 * quotes. Because every literal closes one string and opens the next, the order of the calls is
 * what keeps the quotes balanced in the output. The page reads nothing from its model, so the
 * output depends only on the route table and the request the URLs are resolved against.
 */
using System.Web.UI;

namespace ASP
{
    /// <summary>
    /// A view page typed to object whose entire output comes from Execute. Top-level var
    /// declarations in a script element become page globals, so the names written here are what
    /// other scripts on the page read.
    /// </summary>
    public class _Page_Views_JavaScriptSettings_Index_cshtml : System.Web.Mvc.WebViewPage<object>
    {
        /// <summary>
        /// Does no work. Url and the output writer only become usable once the base page has been
        /// given its view context, which happens before Execute runs, not during construction.
        /// </summary>
        public _Page_Views_JavaScriptSettings_Index_cshtml()
        {
        }

        /// <summary>
        /// Casts the current HttpContext's application object to global_asax. The cast throws
        /// InvalidCastException if the running application object is of another type. Execute does
        /// not read this property.
        /// </summary>
        protected global_asax ApplicationInstance
        {
            get
            {
                return ((global_asax)(this.Context.ApplicationInstance));
            }
        }

        /// <summary>
        /// Writes the whole script in one pass, top to bottom. If Url.Action finds no matching
        /// route it returns null, and Write then outputs nothing. That variable becomes an empty
        /// JavaScript string rather than a missing one, so the page still parses.
        /// </summary>
        public override void Execute()
        {
// Opens the script element and the first variable's string. This opening quote is closed by the
// literal after the next Write, so the two must stay paired when lines are added or moved.
WriteLiteral("<script>\r\n    var getOverviewUpdatesClientsRolesUsersAction = \"");


           // Write HTML-encodes the URL string, whereas WriteLiteral copies its text unchanged.
           // The encoded URL lands between the quotes opened by the preceding literal.
           Write(Url.Action("GetOverviewUpdatesClientsRolesUsers", "Home"));

// Every middle literal has the same three jobs: close the previous string, end the statement with
// a semicolon, and start the next var with its opening quote. Adding a variable therefore means
// adding one literal and one Write in this exact pattern.
WriteLiteral("\";\r\n    var getOverviewLicensesAction = \"");


 Write(Url.Action("GetOverviewLicenses", "Home"));

WriteLiteral("\";\r\n    var getOverviewConnectionsAndBackupsAction = \"");


                                Write(Url.Action("GetOverviewConnectionsAndBackups", "Home"));

WriteLiteral("\";\r\n    var getOverviewAppLogWarningsAction = \"");


                        Write(Url.Action("GetOverviewAppLogWarnings", "Home"));

// The doubled line break leaves a blank line in the emitted script, separating the Home
// controller's URLs from the next group. It has no effect on any value.
WriteLiteral("\";\r\n\r\n    var getModeAction = \"");


          // Controller names are passed without the Controller suffix, as MVC routing expects. The
          // same convention holds for every call below.
          Write(Url.Action("GetMode", "Home"));

WriteLiteral("\";\r\n    var getOsaUserAction = \"");


            Write(Url.Action("GetOsaUser", "Home"));

WriteLiteral("\";\r\n\r\n    var clientsIndexAction = \"");


            // Index is passed explicitly. Under routes that make Index the default action, the
            // generated URL may leave it out, so scripts should use this variable rather than
            // build the path themselves.
            Write(Url.Action("Index", "Clients"));

WriteLiteral("\";\r\n    var getClientsAction = \"");


 Write(Url.Action("GetClients", "Clients"));

WriteLiteral("\";\r\n    var updateAllClientsAction = \"");


                Write(Url.Action("UpdateAll", "Clients"));

WriteLiteral("\";\r\n    var updateClientAction = \"");


            Write(Url.Action("Update", "Clients"));

WriteLiteral("\";\r\n    var updateMultipleClientAction = \"");


                    Write(Url.Action("UpdateMultiple", "Clients"));

WriteLiteral("\";\r\n    var cancelUpdateMultipleClientAction = \"");


                          Write(Url.Action("CancelUpdateMultiple", "Clients"));

WriteLiteral("\";\r\n    var clientDetailsAction = \"");


                Write(Url.Action("Details", "Clients"));

WriteLiteral("\";\r\n    var getAvailableSetupsAction = \"");


                    Write(Url.Action("GetAvailableSetups", "Clients"));

WriteLiteral("\";\r\n    var updateWithLogOffAction = \"");


              Write(Url.Action("UpdateWithLogOff", "Clients"));

WriteLiteral("\";\r\n    var updateAllWithLogOffAction = \"");


                   Write(Url.Action("UpdateAllWithLogOff", "Clients"));

WriteLiteral("\";\r\n    var getUserSessionsOfMachineAction = \"");


                       Write(Url.Action("GetUserSessionsOfMachine", "Clients"));

WriteLiteral("\";\r\n    var getAllUserSessionsAction = \"");


                     Write(Url.Action("GetAllUserSessions", "Clients"));

WriteLiteral("\";\r\n    var restartAllAction = \"");


              Write(Url.Action("RestartAll", "Clients"));

WriteLiteral("\";\r\n    var restartAction = \"");


         Write(Url.Action("Restart", "Clients"));

WriteLiteral("\";\r\n    var shutdownAction = \"");


          Write(Url.Action("Shutdown", "Clients"));

WriteLiteral("\";\r\n    var refreshUpdateableClientsStatusAction = \"");


                             Write(Url.Action("RefreshUpdateableClientsStatus", "Clients"));

WriteLiteral("\";\r\n    var refreshInstallableClientsStatusAction = \"");


                              Write(Url.Action("RefreshInstallableClientsStatus", "Clients"));

WriteLiteral("\";\r\n    var getInstallableClientsAction = \"");


                    Write(Url.Action("GetInstallableClients", "Clients"));

WriteLiteral("\";\r\n    var getClientsToUpdateAction = \"");


                Write(Url.Action("GetClientsToUpdate", "Clients"));

// Unlike its neighbours, this variable has no Action suffix. Scripts must use the exact name
// written here.
WriteLiteral("\";\r\n    var refreshClientInfo = \"");


        Write(Url.Action("RefreshClientInfo", "Clients"));

WriteLiteral("\";\r\n    var updateMachinesAction = \"");


           Write(Url.Action("UpdateMachines", "Clients"));

WriteLiteral("\";\r\n    var getClientUpdatesInProgressAction = \"");


                        Write(Url.Action("GetClientUpdatesInProgress", "Clients"));

// The indentation of C# statements around the literals never reaches the output. Only the text
// inside the literal strings and the URLs from Write appear in the page.
WriteLiteral("\";\r\n\r\n    var filesIndexAction = \"");

Write(Url.Action("Index", "Files"));

WriteLiteral("\";\r\n    var getFilesAction = \"");


 Write(Url.Action("GetFiles", "Files"));

WriteLiteral("\";\r\n    var downloadSetupToLocalAction = \"");


                  Write(Url.Action("DownloadSetupToLocal", "Files"));

WriteLiteral("\";\r\n    var fileDetailsAction = \"");


            Write(Url.Action("Details", "Files"));

WriteLiteral("\";\r\n    var getUpdatesAction = \"");


           Write(Url.Action("GetUpdates", "Files"));

WriteLiteral("\";\r\n    var getUpdatesByProductAction = \"");


              Write(Url.Action("GetUpdatesByProduct", "Files"));

WriteLiteral("\";\r\n    var saveFileAction = \"");


            Write(Url.Action("Save", "Files"));

WriteLiteral("\";\r\n    var deleteFileAction = \"");


             Write(Url.Action("Delete", "Files"));

WriteLiteral("\";\r\n    var getUserSessionsOfFileAction = \"");


               Write(Url.Action("GetUserSessionsOfFile", "Files"));

// A blank line splits the Files group here. The four variables after it drop the Action suffix,
// and two of them differ from their action names: pendingDownloads resolves to GetPendingDownloads
// and downloadAll to DownloadAllSetups.
WriteLiteral("\";\r\n\r\n    var getSetupOffers = \"");


         Write(Url.Action("GetSetupOffers", "Files"));

WriteLiteral("\";\r\n    var downloadSetup = \"");


        Write(Url.Action("DownloadSetup", "Files"));

WriteLiteral("\";\r\n    var pendingDownloads = \"");


          Write(Url.Action("GetPendingDownloads", "Files"));

WriteLiteral("\";\r\n    var downloadAll = \"");


        Write(Url.Action("DownloadAllSetups", "Files"));

WriteLiteral("\";\r\n\r\n    var getConnectionsAction = \"");


                   Write(Url.Action("GetConnections", "Connections"));

WriteLiteral("\";\r\n    var getConnectionsForTreeAction = \"");


                        Write(Url.Action("GetConnectionsForTree", "Connections"));

WriteLiteral("\";\r\n    var showConnectionsAction = \"");


           // Like clientsIndexAction and filesIndexAction, this resolves to an Index action, here
           // on Connections.
           Write(Url.Action("Index", "Connections"));

WriteLiteral("\";\r\n\r\n    var userIndexAction = \"");


          Write(Url.Action("Index", "User"));

WriteLiteral("\";\r\n    var getTreeViewUsersAction = \"");


               Write(Url.Action("GetTreeViewUsers", "User"));

WriteLiteral("\";\r\n    var getUsersAction = \"");


          Write(Url.Action("GetUsers", "User"));

WriteLiteral("\";\r\n    var getUserAction = \"");


          Write(Url.Action("GetUser", "User"));

WriteLiteral("\";\r\n    var deleteUserAction = \"");


            Write(Url.Action("DeleteUser", "User"));

WriteLiteral("\";\r\n    var deleteUsersAction = \"");


             Write(Url.Action("DeleteUsers", "User"));

WriteLiteral("\";\r\n    var addUserAction = \"");


          Write(Url.Action("AddUser", "User"));

WriteLiteral("\";\r\n    var addWizardUserAction = \"");


               Write(Url.Action("AddWizardUser", "User"));

WriteLiteral("\";\r\n    var deleteWizardUserAction = \"");


                  Write(Url.Action("DeleteWizardUser", "User"));

WriteLiteral("\";\r\n    var importVcsUsersAction = \"");


                   Write(Url.Action("ImportVcsUsers", "User"));

WriteLiteral("\";\r\n    var importTcsUsersAction = \"");


                   Write(Url.Action("ImportTcsUsers", "User"));

WriteLiteral("\";\r\n    var updateUserAction = \"");


             Write(Url.Action("UpdateUser", "User"));

WriteLiteral("\";\r\n    var updateUserPasswordAction = \"");


                   Write(Url.Action("UpdateUserPassword", "User"));

WriteLiteral("\";\r\n    var getVcsUsersAction = \"");


                Write(Url.Action("GetVcsUsers", "User"));

WriteLiteral("\";\r\n    var getVcsImportUsersAction = \"");


                      Write(Url.Action("GetVcsImportUsers", "User"));

WriteLiteral("\";\r\n    var getTcsUsersAction = \"");


                Write(Url.Action("GetTcsUsers", "User"));

WriteLiteral("\";\r\n    var getTcsImportUsersAction = \"");


                      Write(Url.Action("GetTcsImportUsers", "User"));

WriteLiteral("\";\r\n    var getJpsUsersAction = \"");


                Write(Url.Action("GetJpsUsers", "User"));

WriteLiteral("\";\r\n    var getRmaResourcesAction = \"");


                   Write(Url.Action("GetRmaResources", "User"));

// The Licensing URLs start here. Licensing appears again further down after the SQL maintenance
// block, so its variables are spread over two parts of the script.
WriteLiteral("\";\r\n\r\n    var getLicensesTreeViewAction = \"");


                        Write(Url.Action("GetLicensesTreeView", "Licensing"));

WriteLiteral("\";\r\n    var getLicensesAction = \"");


 Write(Url.Action("GetLicenses", "Licensing"));

WriteLiteral("\";\r\n    var getProductLicenseAssignmentAction = \"");


                           Write(Url.Action("GetProductLicenseAssignment", "Licensing"));

WriteLiteral("\";\r\n    var getUserLicenseAssignmentAction = \"");


                         Write(Url.Action("GetUserLicenseAssignment", "Licensing"));

WriteLiteral("\";\r\n    var removeAssignedLicenseAction = \"");


                      // The variable name says removeAssigned, but the route is built from
                      // RemoveLicenseAssignment. Likewise, assignLicenseToUserAction resolves to
                      // AssignLicense. Renaming a variable leaves the URL unchanged, and renaming
                      // an action changes it.
                      Write(Url.Action("RemoveLicenseAssignment", "Licensing"));

WriteLiteral("\";\r\n    var assignLicenseToUserAction = \"");


                       Write(Url.Action("AssignLicense", "Licensing"));

WriteLiteral("\";\r\n\r\n    var getConcurrentUsersAction = \"");


                      Write(Url.Action("GetConcurrentUsers", "Licensing"));

WriteLiteral("\";\r\n    var getConcurrentRestrictionOptionAction = \"");


                            Write(Url.Action("GetConcurrentRestrictionOption", "Licensing"));

WriteLiteral("\";\r\n    var saveConcurrentRestrictionOptionAction = \"");


                            Write(Url.Action("SaveConcurrentRestrictionOption", "Licensing"));

// No space follows the equals sign in this literal and the next one. JavaScript accepts either
// form, so the emitted assignments behave the same as the others.
WriteLiteral("\";\r\n    var saveConcurrentUserRestrictionAction =\"");


                             Write(Url.Action("SaveConcurrentUserRestriction", "Licensing"));

WriteLiteral("\";\r\n    var applyUserRestrictionsForProductGroupAction =\"");


                                         Write(Url.Action("ApplyUserRestrictionsForProductGroup", "Licensing"));

// The SqlMaintenance group starts here. Within it, getDefaultSqlMaintenanceSettings has no Action
// suffix, while the other six do.
WriteLiteral("\";\r\n\r\n    var getSqlMaintenanceSettingsAction = \"");


                           Write(Url.Action("GetSqlMaintenanceSettings", "SqlMaintenance"));

WriteLiteral("\";\r\n    var saveSqlMaintenanceSettingsAction = \"");


                           Write(Url.Action("SaveSqlMaintenanceSettings", "SqlMaintenance"));

WriteLiteral("\";\r\n    var switchRecoveryModelToSimpleAction = \"");


                              Write(Url.Action("SwitchRecoveryModelToSimple", "SqlMaintenance"));

WriteLiteral("\";\r\n    var getDefaultSqlMaintenanceSettings = \"");


                               Write(Url.Action("GetDefaultSqlMaintenanceSettings", "SqlMaintenance"));

WriteLiteral("\";\r\n    var getSqlMaintenanceLogEntriesAction = \"");


                              Write(Url.Action("GetSqlMaintenanceLogEntries", "SqlMaintenance"));

WriteLiteral("\";\r\n    var getSqlMaintenanceInformationsAction = \"");


                                Write(Url.Action("GetSqlMaintenanceInformations", "SqlMaintenance"));

WriteLiteral("\";\r\n    var getDatabasesWithNoRecentBackupAction = \"");


                                   Write(Url.Action("GetDatabasesWithNoRecentBackup", "SqlMaintenance"));

// Back to the Licensing controller. UpdateOsaIdAction, two entries down, starts with a capital
// letter, and scripts must match that casing because JavaScript names are case sensitive.
WriteLiteral("\";\r\n\r\n    var registerSellezoLicenseServerAction = \"");


                            Write(Url.Action("RegisterSellezoLicenseServer", "Licensing"));

WriteLiteral("\";\r\n    var downloadLicensesAction = \"");


                  Write(Url.Action("DownloadLicenses", "Licensing"));

WriteLiteral("\";\r\n    var UpdateOsaIdAction = \"");


                Write(Url.Action("UpdateOsaId", "Licensing"));

WriteLiteral("\";\r\n    var updateVcsCompanyDescriptonAction = \"");


                             // The update and get variables for the company description resolve
                             // against different controllers: Connections here and Licensing in
                             // the next pair. Each variable name keeps the spelling Descripton,
                             // while both action names are spelled Description, so callers must
                             // use the variable spelling as written.
                             Write(Url.Action("UpdateVcsCompanyDescription", "Connections"));

WriteLiteral("\";\r\n    var getVcsCompanyDescriptonAction = \"");


                           Write(Url.Action("GetVcsCompanyDescription", "Licensing"));

WriteLiteral("\";\r\n\r\n    var showRolePermissionsAction = \"");


                  // showRolePermissionsAction resolves to the Roles action on Permission, not to
                  // an action with Permissions in its name.
                  Write(Url.Action("Roles", "Permission"));

WriteLiteral("\";\r\n    var getUserRolesAction = \"");


               Write(Url.Action("GetUserRoles", "Permission"));

WriteLiteral("\";\r\n    var getUserPermissionsAction = \"");


                    // getUserPermissionsAction is built from GetEffectiveUserPermissions.
                    Write(Url.Action("GetEffectiveUserPermissions", "Permission"));

WriteLiteral("\";\r\n    var getAddableRolesAction = \"");


                  Write(Url.Action("GetAddableRoles", "Permission"));

WriteLiteral("\";\r\n    var addUserRolesAction = \"");


                 Write(Url.Action("AddUserRoles", "Permission"));

WriteLiteral("\";\r\n    var removeUserRoleAction = \"");


                    Write(Url.Action("RemoveUserRole", "Permission"));

WriteLiteral("\";\r\n    var getApplicationsAction = \"");


                    Write(Url.Action("GetApplications", "Permission"));

WriteLiteral("\";\r\n    var getRolePermissionsAction = \"");


                       Write(Url.Action("GetRolePermissions", "Permission"));

WriteLiteral("\";\r\n    var updateRolePermissionsAction = \"");


                           Write(Url.Action("UpdateRolePermissions", "Permission"));

WriteLiteral("\";\r\n    var changeRoleName = \"");


          Write(Url.Action("ChangeRoleName", "Permission"));

WriteLiteral("\";\r\n    var addRoleAction = \"");


             Write(Url.Action("AddRole", "Permission"));

WriteLiteral("\";\r\n    var getRolesAction = \"");


             Write(Url.Action("GetRoles", "Permission"));

WriteLiteral("\";\r\n    var deleteRoleAction = \"");


               Write(Url.Action("DeleteRole", "Permission"));

WriteLiteral("\";\r\n    var getRoleUsersAction = \"");


                 Write(Url.Action("GetRoleUsers", "Permission"));

WriteLiteral("\";\r\n    var getAddableUsersAction = \"");


                    Write(Url.Action("GetAddableUsers", "Permission"));

WriteLiteral("\";\r\n    var addRoleUsersAction = \"");


                Write(Url.Action("AddRoleUsers", "Permission"));

// This variable sits among the Permission entries, but its URL is built from the Clients
// controller's TestConnectionToClient action. Its saving counterpart,
// saveAcceptanceProtocolAction, uses the separate AcceptanceProtocol controller.
WriteLiteral("\";\r\n    var startAcceptanceProtocolAction = \"");


                        Write(Url.Action("TestConnectionToClient", "Clients"));

WriteLiteral("\";\r\n    var TestOlsConnectionAction = \"");


                     // Capitalised like UpdateOsaIdAction, and resolved against Licensing even
                     // though it sits in the middle of other controllers' entries.
                     Write(Url.Action("TestOlsConnection", "Licensing"));

WriteLiteral("\";\r\n    var saveAcceptanceProtocolAction = \"");


                          Write(Url.Action("SaveAcceptanceProtocol", "AcceptanceProtocol"));

WriteLiteral("\";\r\n    var updateLanguagesForTranslationAction = \"");


                               // updateLanguagesForTranslationAction is built from
                               // AddOrUpdateLanguagesForTranslation on the Language controller.
                               Write(Url.Action("AddOrUpdateLanguagesForTranslation", "Language"));

WriteLiteral("\";\r\n    var getLanguagesWithActiveFlagAction = \"");


                           Write(Url.Action("GetLanguagesWithActiveFlag", "Language"));

// A blank line separates these Files and Clients entries from the Permission and Language entries
// above. getClientUpdateReadyAction uses Files even though the two entries after it use Clients.
WriteLiteral("\";\r\n\r\n    var getClientUpdateReadyAction = \"");


              Write(Url.Action("GetClientUpdateReady", "Files"));

WriteLiteral("\";\r\n    var getClientsForInstallAllWithLogOffAction = \"");


                                   // The variable name includes All, but the action
                                   // GetClientsForInstallWithLogOff does not.
                                   Write(Url.Action("GetClientsForInstallWithLogOff", "Clients"));

WriteLiteral("\";\r\n    var updateClientsWithLogOffAction = \"");


                               Write(Url.Action("UpdateClientsWithLogOff", "Clients"));

WriteLiteral("\";\r\n    var sendClientInfoAction = \"");


           Write(Url.Action("SendClientInfo", "Clients"));

WriteLiteral("\";\r\n    var getTaskLogAction = \"");

// getTaskLogAction resolves to the Clients controller's GetLog action.
Write(Url.Action("GetLog", "Clients"));

// The two URLs in this group are both on Clients and are kept apart from the preceding entries by
// a blank line.
WriteLiteral("\";\r\n\r\n    var getDriveHasEnoughFreeSpaceAction = \"");


                         Write(Url.Action("GetDriveHasEnoughFreeSpace", "Clients"));

WriteLiteral("\";\r\n    var getMachineWasRebootedRecentlyAction = \"");


                         Write(Url.Action("GetMachineWasRebootedRecently", "Clients"));

WriteLiteral("\";\r\n\r\n    var getServerMigrationStatusAction = \"");


                  // The variable name starts with get, but the path is CheckServerMigrationStatus
                  // on the "Syrato" controller. Only the action name passed here decides the
                  // route.
                  Write(Url.Action("CheckServerMigrationStatus", "Syrato"));

// The Syrato group continues here. Each of its four variables resolves against the same
// controller, and two of them use an action name worded differently from the variable.
WriteLiteral("\";\r\n    var getSingleWorkstationModeStatusAction = \"");


                            Write(Url.Action("GetSingleWorkstationModeStatus", "Syrato"));

WriteLiteral("\";\r\n    var toggleServerMigrationFirewallRules = \"");


                               // toggleServerMigrationFirewallRules is built from
                               // ServerMigrationFirewallRulesToggle, with the word order reversed.
                               Write(Url.Action("ServerMigrationFirewallRulesToggle", "Syrato"));

WriteLiteral("\";\r\n    var toggleSingleWorkstationMode = \"");


                           Write(Url.Action("ToggleSingleWorkstationMode", "Syrato"));

// The SmsService group starts here. Its first variable, getSmsUsageStatistics, resolves to
// GetUsageStatistics, and the rest use a smsService_ prefix instead of an Action suffix.
WriteLiteral("\";\r\n\r\n    var getSmsUsageStatistics = \"");


               Write(Url.Action("GetUsageStatistics", "SmsService"));

WriteLiteral("\";\r\n    var smsService_AddToBlackList = \"");


                 Write(Url.Action("AddToBlackList", "SmsService"));

WriteLiteral("\";\r\n    var smsService_GetLogs = \"");


            Write(Url.Action("GetLogs", "SmsService"));

WriteLiteral("\";\r\n    var smsService_GetRegistrationById = \"");


                      Write(Url.Action("GetRegistrationById", "SmsService"));

WriteLiteral("\";\r\n    var smsService_GetTotalSmsByOsaId = \"");


                     Write(Url.Action("GetTotalSmsByOsaId", "SmsService"));

// The Contact group uses a contact_ prefix. Each variable name otherwise matches its action name.
WriteLiteral("\";\r\n\r\n    var contact_SaveEmail = \"");


            Write(Url.Action("SaveEmail", "Contact"));

// Two spaces follow the equals sign here and in contact_GetUpdatesEmail. This only affects the
// whitespace of the emitted script.
WriteLiteral("\";\r\n    var contact_GetEmail =  \"");


            Write(Url.Action("GetEmail", "Contact"));

WriteLiteral("\";\r\n    var contact_GetTechEmail = \"");


           Write(Url.Action("GetTechEmail", "Contact"));

WriteLiteral("\";\r\n    var contact_GetUpdatesEmail =  \"");


              Write(Url.Action("GetUpdatesEmail", "Contact"));

// Closes the last string and the script element. Every WriteLiteral before it left a string open,
// so this literal must remain the final call of Execute.
WriteLiteral("\";\r\n\r\n</script>");


        }
    }
}
