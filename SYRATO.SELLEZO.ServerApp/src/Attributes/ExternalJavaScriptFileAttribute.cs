using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Mvc;

namespace SYRATO.SELLEZO.ServerApp_.Attributes
{
    /// <summary>
    /// Serves a view written as a &lt;script&gt; block as a JavaScript file: the script tags are
    /// cut off and the content type is set, so the page can load it with &lt;script src&gt;.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Class)]
    public sealed class ExternalJavaScriptFileAttribute : ActionFilterAttribute
    {
        private static readonly Regex ScriptTags = new Regex(@"</?script[^>]*>", RegexOptions.IgnoreCase);

        public override void OnResultExecuting(ResultExecutingContext filterContext)
        {
            var response = filterContext.HttpContext.Response;
            response.Filter = new StripScriptTagsStream(response.Filter);
            response.ContentType = "text/javascript";
        }

        private sealed class StripScriptTagsStream : MemoryStream
        {
            private readonly Stream _inner;

            public StripScriptTagsStream(Stream inner)
            {
                _inner = inner;
            }

            public override void Close()
            {
                var text = ScriptTags.Replace(Encoding.UTF8.GetString(ToArray()), string.Empty);
                var bytes = Encoding.UTF8.GetBytes(text.Trim());
                _inner.Write(bytes, 0, bytes.Length);
                _inner.Close();
                base.Close();
            }
        }
    }
}
