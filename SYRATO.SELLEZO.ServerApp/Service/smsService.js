// Calls of the SMS panel to SmsServiceController; each answer {Success, Object, ErrorMessage} becomes a promise.
var smsService = (function () {
    function call(url, data) {
        return new Promise(function (resolve, reject) {
            if (!url) { reject("Der SMS-Dienst ist nicht verfügbar."); return; }
            $.post(url, data).done(function (r) { if (r && r.Success) resolve(r.Object); else reject(r ? r.ErrorMessage : ""); })
                .fail(function (xhr) { reject(xhr.statusText); });
        });
    }
    return {
        getUsageStatistics: function (osaId) { return call(window.getSmsUsageStatistics, { osaId: osaId }); },
        addToBlackList: function (recipient) { return call(window.smsService_AddToBlackList, { recipient: recipient }); },
        getLogs: function (osaId) { return call(window.smsService_GetLogs, { osaId: osaId }); },
        getRegistrationById: function (osaId) { return call(window.smsService_GetRegistrationById, { osaId: osaId }); },
        getTotalSmsByOsaId: function (osaId) { return call(window.smsService_GetTotalSmsByOsaId, { osaId: osaId }); }
    };
})();
