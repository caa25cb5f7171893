// The "Netzwerk" menu of the layout: every known client with its status, linked to its details page; kept up to
// date by the clientStatusChanged events of the hub.
window.clientNetworkOverviewInitializer = (function () {
    function ClientEntry(client) {
        var self = this;
        self.clientMachineName = ko.observable(client.MachineName);
        self.status = ko.observable(client.Status);
        self.clientUrl = ko.pureComputed(function () { return window.clientDetailsAction + "/" + encodeURIComponent(self.clientMachineName()); });
        self.statusElement = ko.pureComputed(function () { return window.getClientStatusImage(self.status()); });
    }

    function ClientNetworkOverviewViewModel() {
        var self = this;
        self.clients = ko.observableArray([]);
        self.load = function () {
            $.post(window.getClientsAction).done(function (response) {
                if (response.Success === false) return;
                self.clients((response || []).map(function (c) { return new ClientEntry(c); }));
            });
        };
        $(document).on("clientStatusChanged", function (e) {
            var entry = self.clients().find(function (c) { return c.clientMachineName() === e.machineName; });
            if (entry) entry.status(e.status); else self.load();
        });
    }

    return {
        initClientNetworkOverviewViewModel: function () {
            var container = document.getElementById("clientNetworkOverviewContainer");
            if (!container || !window.getClientsAction) return;
            var viewModel = new ClientNetworkOverviewViewModel();
            ko.applyBindings(viewModel, container);
            viewModel.load();
        }
    };
})();
