// View model of Files/Details, bound to #fileDetailsContainer: the file's title, its data and the texts of the update
// buttons; #editForm posts the bound Id, Alias and Parameters to Files/Save (the page's own submit handler).
window.fileDetailsInitializer = (function () {
    function FileDetailsViewModel(file) {
        var self = this;
        var name = file.Alias || file.FileName;
        self.fileInformation = ko.observable({
            id: ko.observable(file.Id), alias: ko.observable(file.Alias || ""), companyName: ko.observable(file.CompanyName || ""),
            parameters: ko.observable(file.Parameters || ""), fileName: ko.observable(file.FileName || "")
        });
        self.title = ko.observable(name + (file.FileVersion ? " (Version " + file.FileVersion + ")" : ""));
        self.editSetupText = ko.observable(name + " bearbeiten");
        self.updateAllText = ko.observable("Installiert " + name + " auf allen bereiten Computern.");
        self.updateAllWithLogOffText = ko.observable("Meldet die Benutzer der ausgewählten Computer ab und installiert " + name + ".");
        self.syratoProductsText = ko.observable((file.SyratoProducts || []).join("\n"));
        var megabytes = file.Size >= 1048576;
        self.dataSizeText = ko.observable((file.Size / (megabytes ? 1048576 : 1024)).toLocaleString("de-DE", { maximumFractionDigits: 1 }) + (megabytes ? " MB" : " KB"));
    }

    return {
        initFileDetailsViewModel: function (file) {
            var element = document.getElementById("fileDetailsContainer");
            if (element && !ko.dataFor(element)) ko.applyBindings(new FileDetailsViewModel(file), element);
        }
    };
})();
