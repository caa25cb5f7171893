// $.format("Text {0} und {1}", a, b): fills the numbered placeholders (as the pages use it for messages).
(function ($) {
    $.format = function (text) {
        var args = Array.prototype.slice.call(arguments, 1);
        return String(text).replace(/\{(\d+)\}/g, function (match, index) {
            return args[index] !== undefined ? args[index] : match;
        });
    };
})(jQuery);
