// Stand-in for the SYRATO mail service, which SYRATO.MailServiceClient calls as POST {MailServiceAddress}/api/mail with the
// mail as JSON (From, To, CC, Bcc, Subject, Body, IsBodyHtml). It sends nothing: each mail with at least one recipient is
// stored as one JSON file in its folder and answered with 200; anything else is refused (404 for another path or method,
// 400 for a body that is no mail), so the callers' own paths run.
// Usage: MailService.exe [prefix] [folder]   (default http://127.0.0.1:31404/ and $SELLEZO_STATE/mail, else ./mail)
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Web.Script.Serialization;

namespace MailServiceStandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var folder = args.Length > 1 ? args[1] : Path.Combine(Environment.GetEnvironmentVariable("SELLEZO_STATE") ?? ".", "mail");
            var listener = Start(args.Length > 0 ? args[0] : "http://127.0.0.1:31404/", folder, Console.Out);
            Console.WriteLine("Mail service stand-in on " + string.Join(", ", listener.Prefixes) + ", mails in " + Path.GetFullPath(folder));
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }

        /// <summary>
        /// Starts listening on the prefix and stores each mail it is sent in the folder until the listener is stopped.
        /// </summary>
        public static HttpListener Start(string prefix, string folder, TextWriter log)
        {
            Directory.CreateDirectory(folder);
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
                    Answer(context, folder, log);
                }
            }) { IsBackground = true, Name = "Mail service stand-in" }.Start();
            return listener;
        }

        private static void Answer(HttpListenerContext context, string folder, TextWriter log)
        {
            string body;
            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                body = reader.ReadToEnd();

            HttpStatusCode status;
            string answer;
            if (context.Request.HttpMethod != "POST" || context.Request.Url.AbsolutePath.TrimEnd('/') != "/api/mail")
            {
                status = HttpStatusCode.NotFound;
                answer = "Unbekannter Aufruf.";
            }
            else if (!TryReadMail(body, out var to, out var subject))
            {
                status = HttpStatusCode.BadRequest;
                answer = "Die Anfrage enthält keine E-Mail mit Empfänger.";
            }
            else
            {
                var file = Path.Combine(folder, DateTime.Now.ToString("yyyyMMdd-HHmmss-fff") + "-" + Guid.NewGuid().ToString("N") + ".json");
                File.WriteAllText(file, body, Encoding.UTF8);
                status = HttpStatusCode.OK;
                answer = "E-Mail \"" + subject + "\" an " + to + " gespeichert: " + Path.GetFileName(file);
            }

            lock (log)
                log.WriteLine("{0:O} {1} {2} ({3} bytes) -> {4} {5}", DateTime.Now, context.Request.HttpMethod,
                    context.Request.Url.AbsolutePath, body.Length, (int)status, answer);

            var bytes = Encoding.UTF8.GetBytes(answer);
            context.Response.StatusCode = (int)status;
            context.Response.ContentType = "text/plain; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        /// <summary>
        /// A mail is a JSON object with a list "To" of at least one address that is not blank.
        /// </summary>
        private static bool TryReadMail(string body, out string to, out string subject)
        {
            to = subject = null;
            try
            {
                if (!(new JavaScriptSerializer().DeserializeObject(body) is Dictionary<string, object> mail)
                    || !mail.TryGetValue("To", out var recipients) || !(recipients is IEnumerable list) || recipients is string)
                    return false;
                var addresses = new List<string>();
                foreach (var address in list)
                    if (!string.IsNullOrWhiteSpace(address as string))
                        addresses.Add((string)address);
                to = string.Join(", ", addresses);
                subject = mail.TryGetValue("Subject", out var s) ? s as string : null;
                return addresses.Count > 0;
            }
            catch (ArgumentException)
            {
                return false;
            }
        }
    }
}
