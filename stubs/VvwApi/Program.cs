// Stand-in for the vendor's VVW API (release management; not part of this project): an HttpListener on
// http://127.0.0.1:31402/ (or the first argument) that answers the calls of SYRATO.VvwApiClients (ApiClient/ApiRestClient),
// POST /{ApiAdmin|Query}/{Method} with a JSON body and the header AuthKey = BCrypt(shared secret + body).
// The software and its product releases come from its data file (second argument, default vvw-data.json next to the exe).
// GetSoftware lists the software; FindUpdates gives, for each product asked for, its newest released, customer-relevant
// release with a higher version than the one given. A wrong AuthKey gives 401, an unknown method 404, a body that is no
// request 400, each with a ServerResponse (Success false, Message) as body.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace VvwApiStandIn
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            var prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:31402/";
            var dataFile = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "vvw-data.json");
            var data = JObject.Parse(File.ReadAllText(dataFile));
            var listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            Console.WriteLine("VVW API stand-in on " + prefix + " (data: " + dataFile + ")");
            while (true)
            {
                var context = listener.GetContext();
                try
                {
                    Answer(context, data);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                    Write(context.Response, 400, new JObject { ["Success"] = false, ["Message"] = e.Message });
                }
                context.Response.Close();
            }
        }

        private static void Answer(HttpListenerContext context, JObject data)
        {
            string body;
            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                body = reader.ReadToEnd();
            var authKey = context.Request.Headers["AuthKey"];
            if (!IsSignedBody(body, authKey, (string)data["SharedSecret"]))
            {
                Write(context.Response, 401, new JObject { ["Success"] = false, ["Message"] = "AuthKey ungültig." });
                return;
            }

            var path = context.Request.Url.AbsolutePath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            var call = path.Length >= 2 ? path[path.Length - 2] + "/" + path[path.Length - 1] : string.Empty;
            Console.WriteLine(call + " " + body);
            switch (call)
            {
                case "ApiAdmin/GetSoftware":
                    Write(context.Response, 200, data["Software"]);
                    return;
                case "Query/FindUpdates":
                    Write(context.Response, 200, FindUpdates(data, JObject.Parse(body)));
                    return;
                default:
                    Write(context.Response, 404, new JObject { ["Success"] = false, ["Message"] = "Unbekannte Methode: " + call });
                    return;
            }
        }

        /// <summary>
        /// FindUpdatesParam {CustomerId, Products: [{SoftwareId, Version}]}: per product the newest release that is released
        /// (ReleaseDate reached), meant for customers and newer than the given version.
        /// </summary>
        private static JArray FindUpdates(JObject data, JObject param)
        {
            if (string.IsNullOrEmpty((string)param["CustomerId"]?["SellezoId"]))
                throw new ArgumentException("Kein Kunde angegeben.");
            var updates = new JArray();
            foreach (var product in param["Products"] ?? new JArray())
            {
                var known = Version.Parse((string)product["Version"]);
                var newest = data["ProductReleases"]
                    .Where(r => (Guid)r["ProductId"] == (Guid)product["SoftwareId"]
                                && (bool)r["IsCustomerRelevant"]
                                && r["ReleaseDate"].Type == JTokenType.Date && (DateTime)r["ReleaseDate"] <= DateTime.Now
                                && Version.Parse((string)r["Version"]) > known)
                    .OrderByDescending(r => Version.Parse((string)r["Version"]))
                    .FirstOrDefault();
                if (newest != null)
                    updates.Add(newest);
            }
            return updates;
        }

        private static bool IsSignedBody(string body, string authKey, string sharedSecret)
        {
            try
            {
                return authKey != null && BCrypt.Net.BCrypt.Verify(sharedSecret + body, authKey);
            }
            catch (BCrypt.Net.SaltParseException)
            {
                return false;
            }
        }

        private static void Write(HttpListenerResponse response, int status, JToken answer)
        {
            response.StatusCode = status;
            var bytes = Encoding.UTF8.GetBytes(answer.ToString(Formatting.None));
            response.ContentType = "application/json; charset=utf-8";
            response.OutputStream.Write(bytes, 0, bytes.Length);
        }
    }
}
