(function ($) {
    $.fn.asyncUpload = function (options) {
        return this.on("change", function () {
            var form = new FormData();
            form.append("file", this.files[0]);
            $.each(options.data, function (name, value) { form.append(name, value); });
            $.ajax({ url: options.url, type: "POST", data: form, processData: false, contentType: false, dataType: "json" })
                .done(options.done)
                .fail(function (xhr) { options.done({ error: xhr.statusText }); });
        });
    };
})(jQuery);
