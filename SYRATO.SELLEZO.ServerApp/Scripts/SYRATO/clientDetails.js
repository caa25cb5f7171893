// View model of Clients/Details. The client's data arrives through the hub (clientUpdated) after the page asks the
// server to refresh it; status changes (clientStatusChanged) and user sessions are kept up to date as well.
window.clientDetailsInitializer = (function () {
    var viewModel;

    function ClientDetailsViewModel(machineName) {
        var self = this;
        self.clientMachineName = ko.observable(machineName);
        self.status = ko.observable(ClientStatus.Unknown);
        self.statusElement = ko.pureComputed(function () { return getClientStatusImage(self.status()); });
        self.lastRefresh = ko.observable("");
        self.osName = ko.observable(""); self.osVersion = ko.observable(""); self.osIs64BitSystem = ko.observable(false);
        self.configuredServerAddress = ko.observable(""); self.netFrameworkVersion = ko.observable("");
        self.cpuName = ko.observable(""); self.numberOfCores = ko.observable(""); self.numberOfLogicalProcessors = ko.observable(""); self.totalMemory = ko.observable("");
        self.network = ko.observable({ ipAddress: "", macAddress: "", networkList: ko.observableArray([]) });
        self.security = ko.observable({ windowsFirewallEnabled: false, antivirusSoftware: ko.observableArray([]), thirdPartyFirewalls: ko.observableArray([]) });
        self.software = ko.observable({ softwareList: ko.observableArray([]) });
        self.updates = [];
        self.updatesVisible = ko.observable(false);
        self.serverUpdateReady = ko.observableArray([]);
        self.regAsmPossible = ko.observable(null);
        self.ampelColor = ko.pureComputed(function () {
            if (self.regAsmPossible() === false || self.status() !== ClientStatus.Ready) return "ampelrot";
            return self.serverUpdateReady().every(function (x) { return x.Ready !== false; }) ? "ampelgruen" : "ampelgelb";
        });
        self.userSessions = ko.observableArray([]);
        self.clientModalTitleText = ko.observable(""); self.clientModalBodyText = ko.observable(""); self.clientModalConfirmationText = ko.observable("");

        self.fill = function (details) {
            var c = details.Client || {};
            self.status(c.Status);
            self.lastRefresh(momentDateTimeDe(parseJsonDate(c.LastRefresh)));
            self.osName(c.OsName || ""); self.osVersion(c.OsVersion || ""); self.osIs64BitSystem(!!c.OsIs64BitSystem);
            self.configuredServerAddress(c.ConfiguredServerAddress || ""); self.netFrameworkVersion(c.NetFrameworkVersion || "");
            var h = c.Hardware || {};
            self.cpuName(h.CpuName || ""); self.numberOfCores(h.NumberOfCores || ""); self.numberOfLogicalProcessors(h.NumberOfLogicalProcessors || ""); self.totalMemory(h.TotalMemory || "");
            var n = c.Network || {};
            self.network({ ipAddress: n.IpAddress || "", macAddress: n.MacAddress || "", networkList: ko.observableArray((n.NetworkList || []).map(function (x) { return { Name: x.Name, Category: x.Category }; })) });
            var s = c.Security || {};
            self.security({ windowsFirewallEnabled: !!s.WindowsFirewallEnabled, antivirusSoftware: ko.observableArray(s.AntivirusSoftware || []), thirdPartyFirewalls: ko.observableArray(s.ThirdPartyFirewalls || []) });
            self.software().softwareList(c.Software || []);
            self.updates = (details.Updates || []).map(function (u) { return { Id: u.Id, Alias: u.Alias, FileVersion: u.FileVersion }; });
            self.updatesVisible(self.updates.length > 0);
            if (self.updates.length > 0 && $.fn.dataTable.isDataTable("#updatesTable")) $("#updatesTable").DataTable().ajax.reload();
        };
    }

    return {
        initClientDetailsViewModel: function (machineName) {
            viewModel = new ClientDetailsViewModel(machineName);
            var container = document.getElementById("clientDetailsContainer");
            var modal = document.getElementById("clientModal");
            ko.applyBindings(viewModel, container);
            if (modal && !$.contains(container, modal)) ko.applyBindings(viewModel, modal);
            $(document).on("clientUpdated", function (e) { if (e.machineName === machineName) viewModel.fill(e.clientData); });
            $(document).on("clientStatusChanged", function (e) { if (e.machineName === machineName) viewModel.status(e.status); });
            $(document).on("hubConnectionEstablished", function () { $.post(window.refreshClientInfo, { machineName: machineName }); });
        },
        getUpdates: function () { return viewModel.updates; },
        getStatus: function () { return viewModel.status(); },
        getSoftwareList: function () { return viewModel.software().softwareList(); },
        setClientModalText: function (title, body, confirmation) {
            viewModel.clientModalTitleText(title); viewModel.clientModalBodyText(body); viewModel.clientModalConfirmationText(confirmation);
        },
        addUserSessions: function (sessions) { viewModel.userSessions(sessions || []); },
        updateRegAsmPossibleStatus: function (possible) { viewModel.regAsmPossible(possible); },
        updateServerUpdateReadyStatus: function (ready) { viewModel.serverUpdateReady(Array.isArray(ready) ? ready : []); }
    };
})();
