// Client selection of Files/Details ("update with log-off" for chosen clients), bound to #clientSelectionModal: one
// checkbox per client that can install with log-off (Clients/GetClientsForInstallWithLogOff).
window.clientSelectionInitializer = (function () {
    var viewModel = {
        modalTitleText: ko.observable(""),
        clients: ko.observableArray([]),
        checkedClients: ko.observableArray([])
    };
    return {
        initClientSelectionViewModel: function (file) {
            var element = document.getElementById("clientSelectionModal");
            viewModel.modalTitleText("Computer für " + (file.Alias || file.FileName) + " mit Abmeldung auswählen");
            if (element && !ko.dataFor(element)) ko.applyBindings(viewModel, element);
        },
        initModal: function () {
            viewModel.checkedClients([]);
            $.post(window.getClientsForInstallAllWithLogOffAction).done(function (r) {
                var list = r && r.Success === false ? [] : (r.Object || r || []);
                viewModel.clients(list.map(function (c) {
                    return {
                        labelId: "selectClient_" + c.MachineName, machineName: c.MachineName, status: c.Status,
                        ipAddress: c.IpAddress, osName: c.OsName, netFrameworkVersion: c.NetFxVersion
                    };
                }));
            });
        },
        getCheckedClients: function () {
            return viewModel.checkedClients();
        }
    };
})();
