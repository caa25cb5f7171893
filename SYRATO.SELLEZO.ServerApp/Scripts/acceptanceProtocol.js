// Acceptance protocol: checks the connection to the chosen clients (Clients/TestConnectionToClient) and saves the
// results (AcceptanceProtocol/SaveAcceptanceProtocol) as successful and failed tests.
window.acceptanceProtocol = {
    run: function (description, machineNames) {
        var results = machineNames.map(function (machineName) {
            return new Promise(function (resolve) {
                $.post(window.startAcceptanceProtocolAction, { machineName: machineName })
                    .done(function (r) { resolve({ machineName: machineName, ok: r && r.Success === true && r.Object === true }); })
                    .fail(function () { resolve({ machineName: machineName, ok: false }); });
            });
        });
        return Promise.all(results).then(function (tests) {
            return $.post(window.saveAcceptanceProtocolAction, {
                description: description,
                successful: tests.filter(function (t) { return t.ok; }).map(function (t) { return "Verbindung zu " + t.machineName; }),
                failed: tests.filter(function (t) { return !t.ok; }).map(function (t) { return "Verbindung zu " + t.machineName; })
            });
        });
    }
};
