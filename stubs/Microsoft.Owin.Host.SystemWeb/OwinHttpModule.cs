// Stand-in for Microsoft.Owin.Host.SystemWeb (package not served): runs the web app's OWIN startup inside
// System.Web (web.config registers OwinHttpModule). At the first request the [assembly: OwinStartup] class
// builds the pipeline; each request then goes through it after authentication. A request the pipeline
// answers itself (SignalR under /signalr) ends there; any other one reaches the pipeline's end and goes on to
// MVC with the user the pipeline set. The response headers the pipeline's OnSendingHeaders callbacks set
// (cookie, login redirect) are applied when the request ends, before the buffered response goes out.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Claims;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Web.Compilation;
using Microsoft.Owin;
using Microsoft.Owin.Builder;
using Microsoft.Owin.Security.DataProtection;
using Owin;

namespace Microsoft.Owin.Host.SystemWeb
{
    using AppFunc = Func<IDictionary<string, object>, Task>;

    public sealed class OwinHttpModule : IHttpModule
    {
        internal const string EnvironmentKey = "owin.Environment";
        private const string PassedThroughKey = "Microsoft.Owin.Host.SystemWeb.PassedThrough";
        private const string CallbacksKey = "Microsoft.Owin.Host.SystemWeb.OnSendingHeaders";
        private const string HeadersSentKey = "Microsoft.Owin.Host.SystemWeb.HeadersSent";

        private static readonly object Lock = new object();
        private static readonly CancellationTokenSource AppDisposing = new CancellationTokenSource();
        private static AppFunc _app;

        public void Init(HttpApplication application)
        {
            application.AddOnPostAuthenticateRequestAsync(BeginRequest, EndRequestAsync);
            application.EndRequest += (sender, e) => SendHeaders(((HttpApplication)sender).Context);
        }

        public void Dispose()
        {
        }

        private static AppFunc App
        {
            get
            {
                lock (Lock)
                    return _app ?? (_app = BuildApp());
            }
        }

        private static AppFunc BuildApp()
        {
            var startupType = BuildManager.GetReferencedAssemblies().Cast<Assembly>()
                                  .Select(a => a.GetCustomAttribute<OwinStartupAttribute>()?.StartupType).FirstOrDefault(t => t != null)
                              ?? throw new EntryPointNotFoundException("No [assembly: OwinStartup] in the web app's assemblies.");
            var builder = new AppBuilder();
            builder.Properties["host.AppName"] = HttpRuntime.AppDomainAppId ?? startupType.FullName;
            builder.Properties["host.OnAppDisposing"] = AppDisposing.Token;
            builder.SetDataProtectionProvider(new DpapiDataProtectionProvider(HttpRuntime.AppDomainAppVirtualPath + "|" + startupType.FullName));
            var startup = Activator.CreateInstance(startupType);
            startupType.GetMethod("Configuration", new[] { typeof(IAppBuilder) }).Invoke(startup, new object[] { builder });
            // The end of the pipeline hands the request back to System.Web (MVC).
            builder.Use(new Func<AppFunc, AppFunc>(next => env =>
            {
                env[PassedThroughKey] = true;
                return Task.FromResult(0);
            }));
            return (AppFunc)builder.Build(typeof(AppFunc));
        }

        internal static IDictionary<string, object> GetEnvironment(HttpContext context)
        {
            if (context.Items[EnvironmentKey] is IDictionary<string, object> env)
                return env;

            var request = context.Request;
            var appPath = request.ApplicationPath == "/" ? "" : request.ApplicationPath;
            var requestHeaders = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);
            foreach (string key in request.Headers.AllKeys)
                requestHeaders[key] = request.Headers.GetValues(key);
            var callbacks = new List<Tuple<Action<object>, object>>();
            env = new Dictionary<string, object>(StringComparer.Ordinal)
            {
                ["owin.Version"] = "1.0",
                ["owin.CallCancelled"] = CancellationToken.None,
                ["owin.RequestMethod"] = request.HttpMethod,
                ["owin.RequestScheme"] = request.IsSecureConnection ? "https" : "http",
                ["owin.RequestPathBase"] = appPath,
                ["owin.RequestPath"] = request.Path.Substring(appPath.Length),
                ["owin.RequestQueryString"] = request.Url.Query.TrimStart('?'),
                ["owin.RequestProtocol"] = request.ServerVariables["SERVER_PROTOCOL"] ?? "HTTP/1.1",
                ["owin.RequestHeaders"] = requestHeaders,
                ["owin.RequestBody"] = request.InputStream,
                ["owin.ResponseHeaders"] = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase),
                ["owin.ResponseStatusCode"] = 200,
                ["owin.ResponseBody"] = new ResponseStream(context),
                ["server.RemoteIpAddress"] = request.UserHostAddress,
                ["server.LocalIpAddress"] = request.ServerVariables["LOCAL_ADDR"] ?? "127.0.0.1",
                ["server.IsLocal"] = request.IsLocal,
                ["server.User"] = context.User,
                ["server.OnSendingHeaders"] = new Action<Action<object>, object>((callback, state) => callbacks.Add(Tuple.Create(callback, state))),
                ["host.AppName"] = HttpRuntime.AppDomainAppId,
                ["host.OnAppDisposing"] = AppDisposing.Token,
                [CallbacksKey] = callbacks,
                [typeof(HttpContextBase).FullName] = new HttpContextWrapper(context),
            };
            context.Items[EnvironmentKey] = env;
            return env;
        }

        private static IAsyncResult BeginRequest(object sender, EventArgs e, AsyncCallback callback, object state)
        {
            var context = ((HttpApplication)sender).Context;
            var env = GetEnvironment(context);
            Task task;
            try
            {
                task = App(env);
            }
            catch (Exception ex)
            {
                var failed = new TaskCompletionSource<object>();
                failed.SetException(ex);
                task = failed.Task;
            }

            // The end handler may run on another thread (no HttpContext.Current): the task carries the context.
            var done = new TaskCompletionSource<HttpContext>(state);
            task.ContinueWith(t =>
            {
                if (t.IsFaulted)
                    done.SetException(t.Exception.InnerExceptions);
                else
                    done.SetResult(context);
                callback?.Invoke(done.Task);
            }, TaskContinuationOptions.ExecuteSynchronously);
            return done.Task;
        }

        private static void EndRequestAsync(IAsyncResult result)
        {
            var context = ((Task<HttpContext>)result).GetAwaiter().GetResult();
            var env = GetEnvironment(context);
            if (env.ContainsKey(PassedThroughKey))
            {
                if (env.TryGetValue("server.User", out var user) && user is IPrincipal principal)
                    context.User = principal;
                return;
            }

            // The pipeline answered the request itself.
            SendHeaders(context);
            context.ApplicationInstance.CompleteRequest();
        }

        /// <summary>Runs the OnSendingHeaders callbacks once and applies status and headers to the response.</summary>
        internal static void SendHeaders(HttpContext context)
        {
            if (!(context.Items[EnvironmentKey] is IDictionary<string, object> env) || env.ContainsKey(HeadersSentKey))
                return;
            env[HeadersSentKey] = true;
            var response = context.Response;
            var passedThrough = env.ContainsKey(PassedThroughKey);
            if (passedThrough)
                env["owin.ResponseStatusCode"] = response.StatusCode;
            var callbacks = (List<Tuple<Action<object>, object>>)env[CallbacksKey];
            for (var i = callbacks.Count - 1; i >= 0; i--)
                callbacks[i].Item1(callbacks[i].Item2);

            response.StatusCode = (int)env["owin.ResponseStatusCode"];
            if (env.TryGetValue("owin.ResponseReasonPhrase", out var reason) && reason is string text)
                response.StatusDescription = text;
            foreach (var header in (IDictionary<string, string[]>)env["owin.ResponseHeaders"])
            {
                if (header.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
                    response.ContentType = header.Value[0];
                else if (header.Key.Equals("Location", StringComparison.OrdinalIgnoreCase))
                    response.RedirectLocation = header.Value[0];
                else if (header.Key.Equals("Cache-Control", StringComparison.OrdinalIgnoreCase))
                    response.CacheControl = header.Value[0];
                else if (!header.Key.Equals("Content-Length", StringComparison.OrdinalIgnoreCase))
                    foreach (var value in header.Value)
                        response.AppendHeader(header.Key, value);
            }

            // A redirect set by the pipeline (login) replaces what MVC wrote for the 401.
            if (passedThrough && response.StatusCode == 302 && response.RedirectLocation != null)
                response.ClearContent();
        }

        /// <summary>The response body: the first write sends the headers; Flush pushes the data out (SignalR streams).</summary>
        private sealed class ResponseStream : Stream
        {
            private readonly HttpContext _context;

            public ResponseStream(HttpContext context)
            {
                _context = context;
            }

            public override bool CanRead => false;
            public override bool CanSeek => false;
            public override bool CanWrite => true;
            public override long Length => throw new NotSupportedException();
            public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }

            public override void Write(byte[] buffer, int offset, int count)
            {
                SendHeaders(_context);
                _context.Response.OutputStream.Write(buffer, offset, count);
            }

            public override Task WriteAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
            {
                Write(buffer, offset, count);
                return Task.FromResult(0);
            }

            public override void Flush()
            {
                SendHeaders(_context);
                _context.Response.Flush();
            }

            public override Task FlushAsync(CancellationToken cancellationToken)
            {
                Flush();
                return Task.FromResult(0);
            }

            public override int Read(byte[] buffer, int offset, int count) => throw new NotSupportedException();
            public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
            public override void SetLength(long value) => throw new NotSupportedException();
        }
    }
}

namespace System.Web
{
    using Microsoft.Owin.Host.SystemWeb;

    public static class HttpContextExtensions
    {
        public static IOwinContext GetOwinContext(this HttpContext context) => new OwinContext(OwinHttpModule.GetEnvironment(context));

        public static IOwinContext GetOwinContext(this HttpContextBase context) =>
            new OwinContext(OwinHttpModule.GetEnvironment(context.ApplicationInstance?.Context ?? HttpContext.Current));
    }
}
