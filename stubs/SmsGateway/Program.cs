// Stand-in for the SYRATO SMS gateway (a vendor service; not part of this project): an HttpListener on
// http://127.0.0.1:31405/ (or the first argument) that answers the calls of the web app's SmsServiceController,
// POST api/{Function}?code={function key} with one form value:
//   GetRegistrationById(osaId) -> {OsaId, Name, Active} of the customer's registration; without one {OsaId, Active: null}
//   GetUsageStatistics(osaId)  -> {Labels, Values}: the number of the customer's messages per month ("MM.yyyy"), oldest first
//   GetLogs(osaId)             -> [{Recipient, Reason, ResultDateTime, Success}]: the customer's messages, newest first
//   GetTotalSmsByOsaId(osaId)  -> the number of the customer's messages
//   AddToBlackList(recipient)  -> the registration of that OSA id, now inactive (404 without one)
// Registrations and sent messages come from its data file (second argument, default sms-data.json next to the exe); the
// blacklisted OSA ids are kept in its folder (third argument, default $SELLEZO_STATE/sms, else ./sms), one a line in
// blacklist.txt. It sends nothing and does not check the function key. An unknown function gives 404, a missing value 400.
// Usage: SmsGateway.exe [prefix] [data file] [folder]
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;
using System.Web.Script.Serialization;

namespace SmsGatewayStandIn
{
    internal static class Program
    {
        private static readonly string[] Functions = { "GetRegistrationById", "GetUsageStatistics", "GetLogs", "GetTotalSmsByOsaId", "AddToBlackList" };

        private static int Main(string[] args)
        {
            var prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:31405/";
            var dataFile = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sms-data.json");
            var folder = args.Length > 2 ? args[2] : Path.Combine(Environment.GetEnvironmentVariable("SELLEZO_STATE") ?? ".", "sms");
            var data = new JavaScriptSerializer().Deserialize<SmsData>(File.ReadAllText(dataFile, Encoding.UTF8));
            Directory.CreateDirectory(folder);
            var blacklist = Path.Combine(folder, "blacklist.txt");
            var listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            Console.WriteLine("SMS gateway stand-in on " + prefix + " (data: " + dataFile + ", blacklist: " + Path.GetFullPath(blacklist) + ")");
            while (true)
            {
                var context = listener.GetContext();
                try
                {
                    Answer(context, data, blacklist);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                    Write(context.Response, 500, "text/plain", e.Message);
                }
                context.Response.Close();
            }
        }

        private static void Answer(HttpListenerContext context, SmsData data, string blacklist)
        {
            string body;
            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                body = reader.ReadToEnd();
            var path = context.Request.Url.AbsolutePath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            var function = context.Request.HttpMethod == "POST" && path.Length == 2 && path[0] == "api" ? path[1] : string.Empty;
            var parameter = function == "AddToBlackList" ? "recipient" : "osaId";
            var value = HttpUtility.ParseQueryString(body)[parameter];
            Console.WriteLine("{0:O} {1} {2} {3}={4}", DateTime.Now, context.Request.HttpMethod, context.Request.Url.AbsolutePath, parameter, value);
            if (!Functions.Contains(function))
            {
                Write(context.Response, 404, "text/plain", "Unbekannte Funktion: " + context.Request.Url.AbsolutePath);
                return;
            }
            if (string.IsNullOrWhiteSpace(value))
            {
                Write(context.Response, 400, "text/plain", "Die Angabe " + parameter + " fehlt.");
                return;
            }

            var registration = data.Registrations.FirstOrDefault(r => SameId(r.OsaId, value));
            var blacklisted = File.Exists(blacklist) ? File.ReadAllLines(blacklist) : new string[0];
            var messages = data.Messages.Where(m => SameId(m.OsaId, value)).OrderBy(Time).ToList();
            object answer;
            switch (function)
            {
                case "GetRegistrationById":
                    // No registration is Active null, not a bare null: the web app's JavaScriptSerializer (Mono) refuses "null".
                    answer = registration == null ? (object)new { OsaId = value, Active = (bool?)null }
                        : new { registration.OsaId, registration.Name, Active = registration.Active && !blacklisted.Any(id => SameId(id, value)) };
                    break;
                case "GetUsageStatistics":
                    var months = messages.GroupBy(m => Time(m).ToString("MM.yyyy", CultureInfo.InvariantCulture)).ToList();
                    answer = new { Labels = months.Select(g => g.Key), Values = months.Select(g => g.Count()) };
                    break;
                case "GetLogs":
                    answer = messages.AsEnumerable().Reverse().Select(m => new { m.Recipient, m.Reason, ResultDateTime = Time(m), m.Success });
                    break;
                case "GetTotalSmsByOsaId":
                    answer = messages.Count;
                    break;
                default:
                    if (registration == null)
                    {
                        Write(context.Response, 404, "text/plain", "Keine Registrierung für " + value + ".");
                        return;
                    }
                    if (!blacklisted.Any(id => SameId(id, value)))
                        File.AppendAllLines(blacklist, new[] { registration.OsaId });
                    answer = new { registration.OsaId, registration.Name, Active = false };
                    break;
            }
            Write(context.Response, 200, "application/json", new JavaScriptSerializer().Serialize(answer));
        }

        private static bool SameId(string a, string b) => string.Equals(a?.Trim(), b?.Trim(), StringComparison.OrdinalIgnoreCase);

        private static DateTime Time(Message message) => DateTime.Parse(message.ResultDateTime, CultureInfo.InvariantCulture);

        private static void Write(HttpListenerResponse response, int status, string contentType, string answer)
        {
            var bytes = Encoding.UTF8.GetBytes(answer);
            response.StatusCode = status;
            response.ContentType = contentType + "; charset=utf-8";
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
        }

        private class SmsData
        {
            public List<Registration> Registrations { get; set; } = new List<Registration>();
            public List<Message> Messages { get; set; } = new List<Message>();
        }

        private class Registration
        {
            public string OsaId { get; set; }
            public string Name { get; set; }
            public bool Active { get; set; }
        }

        private class Message
        {
            public string OsaId { get; set; }
            public string Recipient { get; set; }
            public string Reason { get; set; }
            public string ResultDateTime { get; set; }
            public bool Success { get; set; }
        }
    }
}
