// Client selection of Files/Details ("update with log-off" for chosen clients): a modal with one checkbox per client
// that can install with log-off (Clients/GetClientsForInstallWithLogOff).
window.clientSelectionInitializer = (function () {
    var clients = ko.observableArray([]);
    return {
        initClientSelectionViewModel: function () {
            var element = document.getElementById("clientSelection");
            if (element && !ko.dataFor(element)) ko.applyBindings({ clients: clients }, element);
        },
        initModal: function () {
            $.post(window.getClientsForInstallAllWithLogOffAction).done(function (r) {
                var list = r && r.Success === false ? [] : (r.Object || r || []);
                clients(list.map(function (c) { return { MachineName: c.MachineName || c, checked: ko.observable(false) }; }));
            });
        },
        getCheckedClients: function () {
            return clients().filter(function (c) { return c.checked(); }).map(function (c) { return c.MachineName; });
        }
    };
})();
