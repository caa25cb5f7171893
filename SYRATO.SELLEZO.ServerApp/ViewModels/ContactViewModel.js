// View model of Contact/Index: the three e-mail addresses and the SMS panel (statistics chart, failed messages),
// whose data comes from the SMS service controller (Service/smsService.js).
function ContactViewModel(osaId, sellezoId) {
    var self = this;
    self.osaId = osaId;
    self.sellezoId = sellezoId;
    self.sellezoEmail = ko.observable("");
    self.techEmail = ko.observable("");
    self.updatesEmail = ko.observable("");
    self.chartData = ko.observable(null);
    self.smsLogs = ko.observableArray([]);
    self.pageIndex = ko.observable(0);
    self.progressValue = ko.observable(0);
    self.progressText = ko.observable("");
    self.statusText = ko.observable("");
    self.isBusy = ko.observable(false);
    self.isEnableSmsGetUsageStatisticsBtn = ko.pureComputed(function () { return !self.isBusy(); });
    // The customer can be put on the blacklist while the registration is active.
    self.btnBlacklistSmsServiceVisible = ko.pureComputed(function () { return self.CustomerState() === true; });
    // SMS registration of the customer: true active, false blacklisted, null no address (limited).
    self.CustomerState = ko.observable(undefined);
    self.pageSize = 10;
    smsService.getRegistrationById(osaId).then(function (registration) {
        self.CustomerState(registration ? registration.Active : null);
    }, function () { });
    self.blacklistCustomer = function () {
        BootstrapDialog.confirm("Den SMS-Versand für diesen Kunden sperren?", function (ok) {
            if (!ok) return;
            smsService.addToBlackList(self.osaId).then(function () { self.CustomerState(false); },
                function (message) { BootstrapDialog.alert(message); });
        });
    };
    self.getUsageStatistics = function () {
        self.isBusy(true);
        self.statusText("SMS-Statistik wird geladen...");
        smsService.getUsageStatistics(self.osaId).then(function (statistics) {
            self.chartData(statistics);
            self.statusText("");
        }, function (message) {
            self.statusText(message);
        }).then(function () { self.isBusy(false); });
        smsService.getLogs(self.osaId).then(function (logs) { self.smsLogs(logs || []); }, function () { });
    };
}

function getsmsFailedLogs(viewModel) {
    var start = viewModel.pageIndex() * viewModel.pageSize;
    return failedLogs(viewModel).slice(start, start + viewModel.pageSize);
}

function failedLogs(viewModel) {
    return viewModel.smsLogs().filter(function (x) { return x.Success === false; });
}

function maxPageIndex(viewModel) {
    return Math.max(0, Math.ceil(failedLogs(viewModel).length / viewModel.pageSize) - 1);
}

function nextPage(viewModel) {
    if (viewModel.pageIndex() < maxPageIndex(viewModel)) viewModel.pageIndex(viewModel.pageIndex() + 1);
}

function previousPage(viewModel) {
    if (viewModel.pageIndex() > 0) viewModel.pageIndex(viewModel.pageIndex() - 1);
}

// chart: draws {labels, values} as a bar chart; dateString: a JSON date as German date and time.
ko.bindingHandlers.chart = {
    update: function (element, valueAccessor) {
        var data = ko.unwrap(valueAccessor());
        if (element.chart) element.chart.destroy();
        if (!data) return;
        element.chart = new Chart(element.getContext("2d"), {
            type: "bar",
            data: { labels: data.Labels || [], datasets: [{ label: "SMS", data: data.Values || [], backgroundColor: "#2e4053" }] },
            options: { legend: { display: false } }
        });
    }
};
ko.bindingHandlers.dateString = {
    update: function (element, valueAccessor) {
        $(element).text(momentDateTimeDe(parseJsonDate(ko.unwrap(valueAccessor()))));
    }
};
