// Site-wide helpers of the admin web app: client status names and icons, messages, dialogs, and the connection to
// the ManagementServiceHub, whose pushes become document events the pages listen to:
//   hubConnectionEstablished, clientStatusChanged {machineName, process, status}, clientDataUpdated {machineName},
//   taskEventRecordWritten {machineName}, userSessionsUpdated {machineName, userAccountsWithConnectionState},
//   clientUpdated {machineName, clientData}, serviceRestartResult {machineName, serviceRestartResult}.

// Values of SYRATO.SELLEZO.SharedContracts_.DataContracts.ClientStatus as the server sends them (numbers). A client
// that can install is Online (the ClientService reports Online when connected and idle; the server sends no Ready).
window.ClientStatus = {
    Unknown: 0, Off: 1, Offline: 2, Online: 3, Ready: 3, Idle: 5, NoUpdateNeeded: 6, NotOnSms: 7, Installed: 8,
    Installing: 9, InstallationCompleted: 10, InstallationFailed: 11, Detecting: 12, RebootRequired: 13,
    UnknownSetupError: 14, Unavailable: 15, Connected: 16, Disconnected: 17, Updated: 18, UpdateFailed: 19, TimeOut: 20,
    Running: 21, Error: 22, Cancelled: 23, Busy: 24,
    // Names the pages know that the server never sends.
    Downloading: -1
};

var clientStatusTexts = {
    0: ["unbekannt", "mdi-help-circle", "text-muted"], 1: ["Ausgeschaltet", "mdi-power", "text-muted"],
    2: ["Offline", "mdi-lan-disconnect", "text-danger"], 3: ["Online", "mdi-lan-connect", "text-info"],
    4: ["Bereit", "mdi-check-circle", "text-success"], 5: ["Leerlauf", "mdi-sleep", "text-info"],
    6: ["Keine Aktualisierung nötig", "mdi-check-all", "text-success"], 7: ["Nicht im SMS", "mdi-cancel", "text-muted"],
    8: ["Installiert", "mdi-package-variant-closed", "text-success"], 9: ["Installation läuft", "mdi-progress-download", "text-primary"],
    10: ["Installation abgeschlossen", "mdi-check-circle-outline", "text-success"], 11: ["Installation fehlerhaft", "mdi-alert-circle", "text-danger"],
    12: ["wird ermittelt", "mdi-magnify", "text-info"], 13: ["Neustart benötigt", "mdi-restart", "text-warning"],
    14: ["Unbekannter Fehler im Setup", "mdi-alert", "text-danger"], 15: ["Nicht verfügbar", "mdi-close-network", "text-danger"],
    16: ["Verbunden", "mdi-lan-connect", "text-success"], 17: ["Getrennt", "mdi-lan-disconnect", "text-warning"],
    18: ["Aktualisiert", "mdi-check", "text-success"], 19: ["Aktualisierung fehlerhaft", "mdi-alert-circle", "text-danger"],
    20: ["Zeitüberschreitung", "mdi-timer-sand-empty", "text-danger"], 21: ["Läuft", "mdi-run", "text-primary"],
    22: ["Fehler", "mdi-alert-circle", "text-danger"], 23: ["Abgebrochen", "mdi-cancel", "text-warning"],
    24: ["Beschäftigt", "mdi-timer-sand", "text-warning"]
};

window.getClientStatusText = function (status) {
    return (clientStatusTexts[status] || clientStatusTexts[0])[0];
};

window.getClientStatusImage = function (status) {
    var entry = clientStatusTexts[status] || clientStatusTexts[0];
    return '<span class="mdi ' + entry[1] + ' ' + entry[2] + '" title="' + entry[0] + '" data-toggle="tooltip"></span>';
};

window.momentDateTimeDe = function (value) {
    return value ? moment(value).format("DD.MM.YYYY HH:mm:ss") : "";
};

// DataTables column renderer: German date and time for display, the time value for sorting.
$.fn.dataTable.render.momentDateTimeDe = function () {
    return function (data, type) {
        var value = parseJsonDate(data);
        if (type === "display" || type === "filter") return momentDateTimeDe(value);
        return value ? new Date(value).getTime() : 0;
    };
};

// table.processing(true|false): shows or hides the "processing" indicator of a DataTable (DataTables' plug-in API).
$.fn.dataTable.Api.register("processing()", function (show) {
    return this.iterator("table", function (settings) {
        settings.oApi._fnProcessingDisplay(settings, show);
    });
});

// MVC's JSON dates ("/Date(1700000000000)/") become moment's input.
window.parseJsonDate = function (value) {
    var match = /\/Date\((-?\d+)\)\//.exec(value || "");
    return match ? new Date(parseInt(match[1], 10)) : value;
};

window.SnackSidebarMessageType = { Info: "info", Success: "success", Warning: "warning", Error: "danger" };

// A message in the sidebar (title, text, optional link), shown for ten seconds.
window.showSnackSidebarMessage = function (title, message, link, type) {
    var $entry = $('<div class="alert snack-sidebar-entry"></div>').addClass("alert-" + (type || SnackSidebarMessageType.Info));
    $entry.append($("<strong></strong>").text(title || "")).append($("<div></div>").text(message || ""));
    if (link && link !== "#") $entry.append($('<a>Details</a>').attr("href", link));
    $("#snackSidebar").prepend($entry);
    setTimeout(function () { $entry.fadeOut(400, function () { $entry.remove(); }); }, 10000);
};

Promise.delay = function (milliseconds) {
    return new Promise(function (resolve) { setTimeout(resolve, milliseconds); });
};

BootstrapDialog.confirmAsync = function (message) {
    return new Promise(function (resolve) {
        BootstrapDialog.confirm(message, function (result) { resolve(result); });
    });
};

// Asks whether the signed-in users of a client may be logged off, then installs the file there with log-off
// (Clients/UpdateWithLogOff); the logged-off sessions come back through the hub (userSessionsUpdated).
window.logOffUsersConfirmation = function (machineName, fileId) {
    BootstrapDialog.confirmAsync("Die angemeldeten Benutzer auf " + machineName + " werden abgemeldet. Fortfahren?").then(function (confirmed) {
        if (!confirmed) return;
        $.post(window.updateWithLogOffAction, { machineName: machineName, fileId: fileId }).done(function (response) {
            if (response.Success === false) BootstrapDialog.alert(response.ErrorMessage);
        });
    });
};

$(function () {
    if (!$.connection || !$.connection.managementServiceHub) return;
    window.hub = $.connection.managementServiceHub;
    var client = window.hub.client;
    function trigger(name, data) { $(document).trigger($.extend($.Event(name), data)); }
    client.clientStatusChanged = function (machineName, process, status) {
        trigger("clientStatusChanged", { machineName: machineName, process: process, status: status });
    };
    client.clientDataUpdated = function (machineName) { trigger("clientDataUpdated", { machineName: machineName }); };
    client.taskEventRecordWritten = function (machineName) { trigger("taskEventRecordWritten", { machineName: machineName }); };
    client.userSessionsUpdated = function (machineName, sessions) {
        trigger("userSessionsUpdated", { machineName: machineName, userAccountsWithConnectionState: sessions });
    };
    client.clientUpdated = function (clientData) {
        trigger("clientUpdated", { machineName: clientData && clientData.Client ? clientData.Client.MachineName : "", clientData: clientData });
    };
    client.serviceRestartResult = function (machineName, result) {
        trigger("serviceRestartResult", { machineName: machineName, serviceRestartResult: result });
        showSnackSidebarMessage("Dienstneustart", machineName + (result ? ": erfolgreich" : ": fehlgeschlagen"), null, result ? SnackSidebarMessageType.Success : SnackSidebarMessageType.Error);
    };
    client.messageReceived = function (user, message) { showSnackSidebarMessage(user, message); };
    client.clientHeartbeat = function () { };
    client.clientSoftwareReceived = function () { };
    client.adminUserUsageInfo = function () { };
    client.clientRegAsmPossible = client.clientRegAsmPossible || function () { };
    client.SetupDownloadFinished = client.SetupDownloadFinished || function () { };
    client.CheckDatabaseStarted = function (db) { showSnackSidebarMessage("Datenbankprüfung", db + " gestartet"); };
    client.CheckDatabaseSuccessfull = function (db) { showSnackSidebarMessage("Datenbankprüfung", db + " ist in Ordnung", null, SnackSidebarMessageType.Success); };
    client.CheckDatabaseFailed = function (message) { showSnackSidebarMessage("Datenbankprüfung", message, null, SnackSidebarMessageType.Error); };
    client.BackupDatabaseStarted = function (info) { showSnackSidebarMessage("Datenbank-Backup", info.Database + " gestartet"); };
    client.BackupDatabaseSuccessfull = function (info) { showSnackSidebarMessage("Datenbank-Backup", info.Database + " erfolgreich", null, SnackSidebarMessageType.Success); };
    client.BackupDatabaseFailed = function (message) { showSnackSidebarMessage("Datenbank-Backup", message, null, SnackSidebarMessageType.Error); };
    client.BackupFinished = function (database, result) { showSnackSidebarMessage("Datenbank-Backup", database + ": " + result); };
    // The pages set further client methods (clientRegAsmPossible, SetupDownloadFinished) when they load; the
    // connection starts after them.
    setTimeout(function () {
        $.connection.hub.start().done(function () { $(document).trigger("hubConnectionEstablished"); });
    }, 0);
});
