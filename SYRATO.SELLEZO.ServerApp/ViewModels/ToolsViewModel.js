// View model of Syrato/Tools: the ping panel (the other panels are bound by the page itself).
function ToolsViewModel() {
    var self = this;
    self.pingTarget = ko.observable("");
    self.pingHeaderText = ko.observable("");
    self.pingResponseText = ko.observable("");
    self.isPingButtonEnabled = ko.pureComputed(function () { return $.trim(self.pingTarget()).length > 0; });
}

// Pings the target four times through the server (Syrato/Ping answers one line per ping, or an empty JSON null on
// failure, which jQuery reports as a failed request).
function sendPing(viewModel, url) {
    var target = $.trim(viewModel.pingTarget());
    var lines = [];
    viewModel.pingHeaderText("Ping wird ausgeführt: " + target);
    viewModel.pingResponseText("");
    var next = function (count) {
        if (count === 0) { viewModel.pingHeaderText("Ping an " + target + ":"); return; }
        var answered = function (answer) {
            lines.push(answer ? answer : "Zeitüberschreitung oder unbekanntes Ziel.");
            viewModel.pingResponseText(lines.join("\n"));
            next(count - 1);
        };
        $.post(url, { host: target }).then(answered, function () { answered(null); });
    };
    next(4);
}
