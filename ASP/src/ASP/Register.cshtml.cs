/*
 * Renders the registration page: a hidden form for company name and address with a read-only
 * OSA-ID field, plus a script section that decides at load time whether to show it. The script
 * posts to window.getModeAction and then to window.getOsaUserAction, and only when both report
 * Success false does the loading indicator disappear and the form appear, prefilled with a Guid
 * created on the server during rendering. Submitting sends the serialized form to
 * Licensing/RegisterNewOsa, and only on success sends the same data to Home/SaveOsaRegistration
 * before confirming and returning to Home/Index.
 */
#pragma warning disable 1591

namespace ASP
{
    using System;
    using System.Security.Principal;
    using System.Web;
    using System.Web.Helpers;
    using System.Web.Mvc;
    using System.Web.Mvc.Ajax;
    using System.Web.Mvc.Html;
    using System.Web.UI;
    using System.Web.Optimization;
    using System.Web.Security;
    using System.Web.Routing;
    using System.Web.WebPages;
    using Microsoft.AspNet.Identity;
    

    /// <summary>
    /// View page with a dynamic model; the markup reads nothing from the model, so what it renders
    /// depends only on the new Guid, the anti-forgery token and the generated URLs.
    /// </summary>
    public class _Page_Views_Home_Register_cshtml : System.Web.Mvc.WebViewPage<dynamic>
    {
        public _Page_Views_Home_Register_cshtml()
        {
        }
        protected global_asax ApplicationInstance
        {
            get
            {
                // The cast throws InvalidCastException if Context.ApplicationInstance is of any
                // type other than global_asax.
                return ((global_asax)(Context.ApplicationInstance));
            }
        }
        /// <summary>
        /// Writes the page in document order: WriteLiteral emits markup unencoded, while Write
        /// HTML-encodes plain values such as the Guid and URLs but passes IHtmlString results like
        /// the token through as they are.
        /// </summary>
        public override void Execute()
        {
// The loader starts visible and the registration panel starts with display none, so nothing can be
// edited until the script chooses to show the panel.
WriteLiteral("\r\n\r\n<!DOCTYPE html>\r\n\r\n<html>\r\n<head>\r\n    <meta name=\"viewport\" content=\"width=device-width" +
"\" />\r\n    <title>Registrierung</title>\r\n</head>\r\n<body>\r\n    <div class=\"row\">\r\n    " +
"    <div style=\"overflow-x: hidden;margin-top: 15px\">\r\n            <div id=\"loa" +
"ding5dots\" class=\"loading5dots\" style=\"height: 50px\">\r\n                <div></d" +
"iv>\r\n                <div></div>\r\n                <div></div>\r\n                <di" +
"v></div>\r\n                <div></div>\r\n                <span class=\"sr-only\">L" +
"ädt...</span>\r\n            </div>\r\n        </div>\r\n        <div class=\"col-s" +
"m-7 col-md-6 col-lg-4 col-sm-offset-3\" >\r\n            <div class=\"panel panel-" +
"syrato\" id=\"registration\" style=\"display: none\">\r\n                <div class=\"pane" +
"l-heading clickable\">\r\n                    <h3");
WriteLiteral(" class=\"panel-title\">\r\n                        <span class=\"fa fa-pencil " +
"marginRight5\" aria-hidden=\"true\"></span>\r\n                        Registrierun" +
"g\r\n                        <i class=\"glyphicon glyphicon-chevron-up pull-right\"" +
" aria-hidden=\"true\"></i>\r\n                    </h3>\r\n                </div>\r\n   " +
"             <div class=\"panel-body\">\r\n                    <div class=\"row\">\r\n    " +
"                    <div class=\"col-xs-12\">\r\n                            <form" +
" id=\"editForm\">\r\n");
WriteLiteral("                                ");
// The anti-forgery hidden input sits inside editForm, so serialize() later carries it in both AJAX
// posts; placed outside the form it would not be sent.
Write(Html.AntiForgeryToken());
// The osa field is readonly rather than disabled, which keeps it in the serialized data. Only name
// is later validated as required, so street, postal and city may be submitted empty.
WriteLiteral("\r\n                                <div class=\"form-group\">\r\n                " +
"                    <label for=\"osa\">OSA-ID</label>\r\n                             " +
"       <input type=\"text\" class=\"form-control\" id=\"osa\" name=\"osa\" readonly=\"rea" +
"donly\">\r\n                                </div>\r\n                                <d" +
"iv class=\"form-group\">\r\n                                    <label for=\"name\">Firm" +
"a</label>\r\n                                    <input type=\"text\" class=\"form-cont" +
"rol\" id=\"name\" name=\"name\">\r\n                                </div>\r\n            " +
"                    <div class=\"form-group\">\r\n                                    " +
"<label for=\"street\">Straße / Nr. </label>\r\n                                    <" +
"input type=\"text\" class=\"form-control\" id=\"street\" name=\"street\">\r\n           " +
"                     </div>\r\n                                <div class=\"form-group" +
"\">\r\n                                    <label for=\"postal\">Postleitzahl</label>\r\n  " +
"                                  <input type=\"text\" class=\"form-control\" id=\"p" +
"ostal\" name=\"postal\">\r\n                                </div>\r\n                " +
"                <div class=\"form-group\">\r\n                                    <lab" +
"el for=\"city\">Ort</label>\r\n                                    <input type=\"text\"" +
" class=\"form-control\" id=\"city\" name=\"city\">\r\n                                </div>\r\n" +
"\r\n                                <div class=\"pull-right\" style=\"margin-top: 10px" +
";\">\r\n                                    <button id=\"saveConnection\" type=\"submit\"" +
" class=\"btn btn-primary\"><span class=\"mdi mdi-content-save marginRight5\"></span>S" +
"peichern</button>\r\n                                    <button id=\"cancelEdit\" type" +
"=\"button\" class=\"btn btn-default\"><span class=\"mdi mdi-close marginRight5\"></span" +
">Abbrechen</button>\r\n                                </div>\r\n                   " +
"         </form>\r\n\r\n                        </div>\r\n                    </div>\r\n     " +
"           </div>\r\n            </div>\r\n        </div>\r\n    </div>\r\n</body>\r\n</htm" +
"l>\r\n\r\n\r\n\r\n");
// The script is registered as the section named scripts instead of being written inline, so it is
// emitted where the layout renders that section.
DefineSection("scripts", () => {
// Both checks compare with === false, so a Success of true, a missing Success property or a failed
// request all lead to the same result: the loader is removed and the form stays hidden. Only
// Success false from the mode action leads on to the user check, and only Success false there
// shows the form.
WriteLiteral("\r\n<script type=\"text/javascript\">\r\n    $(\"#loading5dots\").addClass(\"loading5d" +
"ots-container\");\r\n    $.post(window.getModeAction)\r\n        .done(function (res" +
"ponse) {\r\n            if (response.Success === false) {\r\n                $.po" +
"st(window.getOsaUserAction)\r\n                    .done(function (response) {\r\n  " +
"                      if (response.Success === false) {\r\n                         " +
"   $(\"#loading5dots\").removeClass(\"loading5dots-container\");\r\n                  " +
"          $(\"#loading5dots\").hide();\r\n                            $(\"#registration" +
"\").show();\r\n\r\n                            var osaId = \"");
// The Guid is fixed when the page is rendered, so each reload yields a new OSA-ID, while repeated
// submits from one load reuse the same value.
Write(Guid.NewGuid());
// The submit handler cancels the browser's normal form post and sends the data by AJAX instead.
// formSerialized is captured once, so the licensing request and the local save carry identical
// fields.
WriteLiteral("\";\r\n                            $(\"#osa\").val(osaId);\r\n\r\n                    " +
"        var validator = $(\"#editForm\")\r\n                                .valida" +
"te({\r\n                                    rules: {\r\n                               " +
"         name: { required: true }\r\n                                    }\r\n         " +
"                       });\r\n\r\n                            $(\"#editForm\").submit(fun" +
"ction(event) {\r\n                                event.preventDefault();\r\n        " +
"                        if ($(\"#editForm\").valid()) {\r\n                            " +
"        var name = $(\"#name\").val(),\r\n                                        form" +
"Serialized = $(\"#editForm\").serialize();\r\n                                    $.pos" +
"t({\r\n                                            url: \"");
Write(Url.Action("RegisterNewOsa", "Licensing"));
// resetForm clears the validation state before Success is checked, whatever the result. When
// RegisterNewOsa returns anything but Success true, its ErrorMessage is only written to the
// console and the user sees no message.
WriteLiteral("\",\r\n                                            data: formSerialized\r\n       " +
"                                 })\r\n                                        .don" +
"e(function(data) {\r\n                                            validator.resetFo" +
"rm();\r\n                                            if (data.Success === true) {\r\n  " +
"                                              $.post({\r\n                          " +
"                              url: \"");
// The local save is sent with the same serialized data; the success dialog appears only after
// this request has completed.
Write(Url.Action("SaveOsaRegistration", "Home"));
WriteLiteral("\",\r\n                                                    data: formSeria" +
"lized\r\n                                                }).done(function() {\r\n                   " +
"                             BootstrapDialog.alert(\"Kunde wurde erfolgreich regis" +
"triert.\", function() {\r\n                                                    var" +
" homeUrl = \"");
// Redirect happens only after the user closes the success dialog. Because the dialog waits for the
// local save, the navigation begins only after that request has finished.
Write(Url.Action("Index", "Home"));
// If the local save request fails, the error is only logged, and neither the dialog nor the
// redirect happens, even though RegisterNewOsa has already reported success.
WriteLiteral("\";\r\n                                                    window.location.href" +
" = homeUrl;\r\n                                                });\r\n                                                }).fail(function(xhr, status, error) {\r\n                                                    console.log(error);\r\n                                                });\r\n\r\n             " +
"                               } else {\r\n                                          " +
"      console.log(data.ErrorMessage);\r\n                                           " +
" }\r\n                                        })\r\n                                  " +
"      .fail(function(xhr, status, error) {\r\n                                      " +
"      console.log(error);\r\n                                        });\r\n        " +
"                        }\r\n                            });\r\n                    " +
"    } else {\r\n                        $(\"#loading5dots\").removeClass(\"loading5dots-container\");\r\n                        $(\"#loading5dots\").hide();\r\n                    " +
"    }\r\n                    })\r\n                    .fail(function () {\r\n                        $(\"#loading5dots\").removeClass(\"loading5dots-container\");\r\n                        $(\"#loading5dots\").hide();\r\n                    });\r\n            } else {\r\n                $(\"#lo" +
"ading5dots\").removeClass(\"loading5dots-container\");\r\n                $(\"#loadin" +
"g5dots\").hide();\r\n            }\r\n        })\r\n        .fail(function () {\r\n            $(\"#loading5dots\").removeClass(\"loading5dots-container\");\r\n            $(\"#loading5dots\").hide();\r\n        });\r\n</script>\r\n");
});

        }
    }
}
#pragma warning restore 1591
