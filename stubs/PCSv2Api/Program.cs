// Stand-in for the vendor's PCSv2 API (ProductsConfigService; not part of this project): an HttpListener on
// http://127.0.0.1:31401/ (or the first argument) that answers the calls of SYRATO.PCSv2Clients.ApiRestClient,
// POST /Api/{Method} with a JSON body and the header AuthKey = BCrypt(shared secret + body). The products,
// connection types, permissions and the app and common configurations come from its data file (second argument,
// default pcsv2-data.json next to the exe); a wrong AuthKey gives 401, an unknown method or entry 404.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PCSv2ApiStandIn
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            var prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:31401/";
            var dataFile = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "pcsv2-data.json");
            var data = JObject.Parse(File.ReadAllText(dataFile));
            var listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            Console.WriteLine("PCSv2 API stand-in on " + prefix + " (data: " + dataFile + ")");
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
                    context.Response.StatusCode = 500;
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
            if (authKey == null || !BCrypt.Net.BCrypt.Verify((string)data["SharedSecret"] + body, authKey))
            {
                context.Response.StatusCode = 401;
                return;
            }

            var method = context.Request.Url.AbsolutePath.Split('/').Last();
            Console.WriteLine(method + " " + body);
            JToken answer;
            switch (method)
            {
                case "GetProducts": answer = data["Products"]; break;
                case "GetConnectionTypes": answer = data["ConnectionTypes"]; break;
                case "GetPermissions": answer = data["Permissions"]; break;
                case "GetAppConfigurations": answer = data["AppConfigurations"]; break;
                case "GetCommonConfigurations": answer = data["CommonConfigurations"]; break;
                case "GetAppConfiguration":
                    var appIdAndVersion = JObject.Parse(body);
                    answer = data["AppConfigurations"].FirstOrDefault(x => (int)x["AppId"] == (int)appIdAndVersion["AppId"]
                                                                       && (string)x["AppVersion"] == (string)appIdAndVersion["Version"]);
                    break;
                case "GetCommonConfiguration":
                    var name = JsonConvert.DeserializeObject<string>(body);
                    answer = data["CommonConfigurations"].FirstOrDefault(x => (string)x["Name"] == name);
                    break;
                default: answer = null; break;
            }

            if (answer == null)
            {
                context.Response.StatusCode = 404;
                return;
            }

            var bytes = Encoding.UTF8.GetBytes(answer.ToString(Formatting.None));
            context.Response.ContentType = "application/json; charset=utf-8";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        }
    }
}
