// A promise that is resolved or rejected from outside (like .NET's TaskCompletionSource).
function PromiseCompletionSource() {
    var self = this;
    self.promise = new Promise(function (resolve, reject) {
        self.resolve = resolve;
        self.reject = reject;
    });
}
