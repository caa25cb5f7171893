// Stand-in for the vendor's Online License Service (OLS), which SYRATO.OnlineLicenseServiceClientSellezo calls as
// POST {OLS_ServerAddress}/License/{Operation}. It holds no licences, keys or accounts: every request is refused
// with 403 and a German reason, and written to the console, so the callers' own error paths run.
// Usage: OnlineLicenseService.exe [prefix]   (default http://127.0.0.1:31400/)
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace OnlineLicenseServiceStandIn
{
    public static class Program
    {
        public const string RefusalReason = "Der Online-Lizenzdienst lehnt die Anfrage ab: keine Freischaltung für dieses System.";

        public static int Main(string[] args)
        {
            var listener = Start(args.Length > 0 ? args[0] : "http://127.0.0.1:31400/", Console.Out);
            Console.WriteLine("Online License Service stand-in on " + string.Join(", ", listener.Prefixes) + " (refuses every request)");
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }

        /// <summary>
        /// Starts listening on the prefix and answers every request with a refusal until the listener is stopped.
        /// </summary>
        public static HttpListener Start(string prefix, TextWriter log)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = listener.GetContext(); }
                    catch (Exception) { return; }
                    Refuse(context, log);
                }
            }) { IsBackground = true, Name = "OLS stand-in" }.Start();
            return listener;
        }

        private static void Refuse(HttpListenerContext context, TextWriter log)
        {
            string body;
            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                body = reader.ReadToEnd();
            lock (log)
                log.WriteLine("{0:O} {1} {2} ({3} bytes, AuthKey {4}) -> 403", DateTime.Now, context.Request.HttpMethod,
                    context.Request.Url.AbsolutePath, body.Length, context.Request.Headers["AuthKey"] == null ? "fehlt" : "gesetzt");

            var answer = Encoding.UTF8.GetBytes(RefusalReason);
            context.Response.StatusCode = (int)HttpStatusCode.Forbidden;
            context.Response.StatusDescription = "Forbidden";
            context.Response.ContentType = "text/plain; charset=utf-8";
            context.Response.ContentLength64 = answer.Length;
            context.Response.OutputStream.Write(answer, 0, answer.Length);
            context.Response.Close();
        }
    }
}
