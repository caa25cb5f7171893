// Stand-in for Microsoft.Owin.Host.HttpListener (package not served): serves an OWIN app function on a
// System.Net.HttpListener. Each request becomes an OWIN environment; response headers are sent before
// the first byte of the body (or at the end), after the app's OnSendingHeaders callbacks.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace Microsoft.Owin.Hosting
{
    using AppFunc = Func<IDictionary<string, object>, Task>;

    internal sealed class OwinHttpListenerServer
    {
        private readonly AppFunc _app;
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _pathBase;

        public OwinHttpListenerServer(AppFunc app, string url)
        {
            _app = app;
            _pathBase = new Uri(url).AbsolutePath.TrimEnd('/');
            _listener.Prefixes.Add(url.EndsWith("/") ? url : url + "/");
        }

        public void Start()
        {
            _listener.Start();
            Task.Run(async () =>
            {
                while (_listener.IsListening)
                {
                    HttpListenerContext context;
                    try
                    {
                        context = await _listener.GetContextAsync().ConfigureAwait(false);
                    }
                    catch (Exception)
                    {
                        return; // stopped
                    }

                    _ = Task.Run(() => HandleAsync(context));
                }
            });
        }

        public void Stop() => _listener.Close();

        private async Task HandleAsync(HttpListenerContext context)
        {
            var request = context.Request;
            var response = context.Response;
            var requestHeaders = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);
            foreach (string key in request.Headers.AllKeys)
                requestHeaders[key] = request.Headers.GetValues(key);
            var responseHeaders = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);
            var sendingHeaders = new List<Tuple<Action<object>, object>>();
            var environment = new Dictionary<string, object>(StringComparer.Ordinal);
            var headersSent = false;

            void SendHeaders()
            {
                if (headersSent)
                    return;
                headersSent = true;
                foreach (var callback in Enumerable.Reverse(sendingHeaders))
                    callback.Item1(callback.Item2);
                response.StatusCode = (int)environment["owin.ResponseStatusCode"];
                if (environment.TryGetValue("owin.ResponseReasonPhrase", out var reason) && reason is string reasonPhrase)
                    response.StatusDescription = reasonPhrase;
                foreach (var header in responseHeaders)
                {
                    if (header.Key.Equals("Content-Length", StringComparison.OrdinalIgnoreCase))
                        response.ContentLength64 = long.Parse(header.Value[0]);
                    else if (header.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
                        response.ContentType = header.Value[0];
                    else if (header.Key.Equals("Transfer-Encoding", StringComparison.OrdinalIgnoreCase))
                        response.SendChunked = true;
                    else
                        foreach (var value in header.Value)
                            response.AppendHeader(header.Key, value);
                }
            }

            var path = Uri.UnescapeDataString(request.Url.AbsolutePath);
            var callCancelled = new CancellationTokenSource();
            environment["owin.Version"] = "1.0";
            environment["owin.CallCancelled"] = callCancelled.Token;
            environment["owin.RequestMethod"] = request.HttpMethod;
            environment["owin.RequestScheme"] = request.Url.Scheme;
            environment["owin.RequestPathBase"] = _pathBase;
            environment["owin.RequestPath"] = path.StartsWith(_pathBase, StringComparison.OrdinalIgnoreCase) ? path.Substring(_pathBase.Length) : path;
            environment["owin.RequestQueryString"] = request.Url.Query.TrimStart('?');
            environment["owin.RequestProtocol"] = "HTTP/" + request.ProtocolVersion;
            environment["owin.RequestHeaders"] = requestHeaders;
            environment["owin.RequestBody"] = request.InputStream;
            environment["owin.ResponseHeaders"] = responseHeaders;
            environment["owin.ResponseStatusCode"] = 200;
            environment["owin.ResponseBody"] = new HeaderSendingStream(response.OutputStream, SendHeaders);
            environment["server.RemoteIpAddress"] = request.RemoteEndPoint?.Address.ToString();
            environment["server.RemotePort"] = request.RemoteEndPoint?.Port.ToString();
            environment["server.LocalIpAddress"] = request.LocalEndPoint?.Address.ToString();
            environment["server.LocalPort"] = request.LocalEndPoint?.Port.ToString();
            environment["server.IsLocal"] = request.IsLocal;
            environment["server.OnSendingHeaders"] = new Action<Action<object>, object>((callback, state) => sendingHeaders.Add(Tuple.Create(callback, state)));
            try
            {
                await _app(environment).ConfigureAwait(false);
                SendHeaders();
            }
            catch (Exception)
            {
                callCancelled.Cancel();
                if (!headersSent)
                    response.StatusCode = 500;
            }
            finally
            {
                try
                {
                    response.Close();
                }
                catch (Exception)
                {
                    // the client is gone
                }
            }
        }

        private sealed class HeaderSendingStream : Stream
        {
            private readonly Stream _inner;
            private readonly Action _beforeFirstWrite;

            public HeaderSendingStream(Stream inner, Action beforeFirstWrite)
            {
                _inner = inner;
                _beforeFirstWrite = beforeFirstWrite;
            }

            public override bool CanRead => false;

            public override bool CanSeek => false;

            public override bool CanWrite => true;

            public override long Length => throw new NotSupportedException();

            public override long Position
            {
                get => throw new NotSupportedException();
                set => throw new NotSupportedException();
            }

            public override void Write(byte[] buffer, int offset, int count)
            {
                _beforeFirstWrite();
                _inner.Write(buffer, offset, count);
            }

            public override Task WriteAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
            {
                _beforeFirstWrite();
                return _inner.WriteAsync(buffer, offset, count, cancellationToken);
            }

            public override void Flush()
            {
                _beforeFirstWrite();
                _inner.Flush();
            }

            public override Task FlushAsync(CancellationToken cancellationToken)
            {
                _beforeFirstWrite();
                return _inner.FlushAsync(cancellationToken);
            }

            public override int Read(byte[] buffer, int offset, int count) => throw new NotSupportedException();

            public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();

            public override void SetLength(long value) => throw new NotSupportedException();
        }
    }
}
