// View model of Files/Details: the file whose details the page shows (the page binds its own tables).
window.fileDetailsInitializer = (function () {
    return {
        initFileDetailsViewModel: function (file) {
            window.fileDetailsFile = file;
        }
    };
})();
