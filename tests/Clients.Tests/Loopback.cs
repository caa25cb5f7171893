using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Clients.Tests
{
    /// <summary>One request as the loopback server saw it.</summary>
    public class Call
    {
        public string Path;
        public string Body;
        public WebHeaderCollection Headers;
    }

    /// <summary>Plays a remote REST API on 127.0.0.1: the handler answers each POST with (status, json).</summary>
    public sealed class LoopbackApi : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly Func<Call, Tuple<int, string>> _handler;
        public readonly List<Call> Calls = new List<Call>();
        public readonly Uri BaseUri;

        public LoopbackApi(Func<Call, Tuple<int, string>> handler)
        {
            _handler = handler;
            BaseUri = new Uri($"http://127.0.0.1:{FreePort()}/");
            _listener.Prefixes.Add(BaseUri.ToString());
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            var port = ((IPEndPoint) l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = _listener.GetContext(); } catch { return; }
                var call = new Call { Path = ctx.Request.Url.AbsolutePath, Headers = (WebHeaderCollection) ctx.Request.Headers };
                using (var reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8)) call.Body = reader.ReadToEnd();
                lock (Calls) Calls.Add(call);
                var answer = _handler(call);
                var bytes = Encoding.UTF8.GetBytes(answer.Item2 ?? "");
                ctx.Response.StatusCode = answer.Item1;
                ctx.Response.ContentType = "application/json";
                ctx.Response.ContentLength64 = bytes.Length;
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.Close();
            }
        }

        public static Tuple<int, string> Ok(string json) => Tuple.Create(200, json);

        public void Dispose() => _listener.Close();
    }

    public static class TestConfig
    {
        /// <summary>A program config file (appSettings only) in a temp folder, opened as the programs open theirs.</summary>
        public static Configuration Create(params string[] keyValues)
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".config");
            var sb = new StringBuilder("<?xml version=\"1.0\" encoding=\"utf-8\"?><configuration><appSettings>");
            for (var i = 0; i < keyValues.Length; i += 2) sb.Append($"<add key=\"{keyValues[i]}\" value=\"{keyValues[i + 1]}\" />");
            File.WriteAllText(path, sb.Append("</appSettings></configuration>").ToString());
            return ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = path }, ConfigurationUserLevel.None);
        }
    }
}
