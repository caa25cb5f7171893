// Stand-in for the SELLEZO download portal (a vendor server; not part of this project): an HttpListener on
// http://127.0.0.1:31403/ (or the first argument) that answers the calls of the server's AutoUpdateManager:
//   GET GetNewestClientAndServerVersion?osaId&sellezoId  -> {"Client":{Major,Minor,Build,Revision},"Server":{...}}
//   GET DownloadClient?osaId&sellezoId, GET DownloadServer?osaId&sellezoId -> the setup, "Content-Disposition: attachment; filename=…"
// The releases are the setups in its folder (second argument, default $SELLEZO_STATE/setups, else ./setups), read at each
// request: a file "*SELLEZO*Client*.exe" is a client setup, "*SELLEZO*Server*.exe" a server setup, its version the file
// version of the setup; the newest of each kind is the current release (0.0.0.0 when the folder has none). The folder starts
// empty; whoever wants to offer a release puts its setup there. Automatic updates are enabled for every installation that
// names its OSA id and SELLEZO id: a request without them gets 401, an unknown path 404, a download with no setup 404.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace DownloadPortalStandIn
{
    internal static class Program
    {
        private static readonly Regex ClientSetup = new Regex(@"SELLEZO.*Client.*\.exe$", RegexOptions.IgnoreCase);
        private static readonly Regex ServerSetup = new Regex(@"SELLEZO.*Server.*\.exe$", RegexOptions.IgnoreCase);

        private static int Main(string[] args)
        {
            var prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:31403/";
            var folder = args.Length > 1 ? args[1] : Path.Combine(Environment.GetEnvironmentVariable("SELLEZO_STATE") ?? ".", "setups");
            Directory.CreateDirectory(folder);
            var listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            Console.WriteLine("Download portal stand-in on " + prefix + ", setups in " + Path.GetFullPath(folder));
            while (true)
            {
                var context = listener.GetContext();
                try
                {
                    Answer(context, folder);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                    context.Response.StatusCode = 500;
                }
                context.Response.Close();
            }
        }

        private static void Answer(HttpListenerContext context, string folder)
        {
            var request = context.Request;
            var response = context.Response;
            var action = request.Url.AbsolutePath.TrimEnd('/').Split('/').Last();
            Console.WriteLine(request.HttpMethod + " " + request.Url.PathAndQuery);
            if (request.HttpMethod != "GET" || !new[] { "GetNewestClientAndServerVersion", "DownloadClient", "DownloadServer" }.Contains(action))
            {
                response.StatusCode = 404;
                return;
            }

            Guid osaId;
            if (!Guid.TryParse(request.QueryString["osaId"], out osaId) || osaId == Guid.Empty || string.IsNullOrEmpty(request.QueryString["sellezoId"]))
            {
                response.StatusCode = 401;
                return;
            }

            var client = Newest(folder, ClientSetup);
            var server = Newest(folder, ServerSetup);
            if (action == "GetNewestClientAndServerVersion")
            {
                var json = "{\"Client\":" + Json(client?.Item2) + ",\"Server\":" + Json(server?.Item2) + "}";
                var bytes = Encoding.UTF8.GetBytes(json);
                response.ContentType = "application/json; charset=utf-8";
                response.OutputStream.Write(bytes, 0, bytes.Length);
                return;
            }

            var setup = action == "DownloadClient" ? client : server;
            if (setup == null)
            {
                response.StatusCode = 404;
                return;
            }
            response.ContentType = "application/octet-stream";
            response.AddHeader("Content-Disposition", "attachment; filename=" + Path.GetFileName(setup.Item1));
            using (var file = File.OpenRead(setup.Item1))
            {
                response.ContentLength64 = file.Length;
                file.CopyTo(response.OutputStream);
            }
        }

        /// <summary>The setup of the kind with the highest file version, or null.</summary>
        private static Tuple<string, Version> Newest(string folder, Regex kind)
        {
            return Directory.GetFiles(folder)
                .Where(f => kind.IsMatch(Path.GetFileName(f)))
                .Select(f =>
                {
                    var info = FileVersionInfo.GetVersionInfo(f);
                    return Tuple.Create(f, new Version(info.FileMajorPart, info.FileMinorPart, info.FileBuildPart, info.FilePrivatePart));
                })
                .OrderByDescending(x => x.Item2)
                .FirstOrDefault();
        }

        private static string Json(Version version)
        {
            version = version ?? new Version(0, 0, 0, 0);
            return $"{{\"Major\":{version.Major},\"Minor\":{version.Minor},\"Build\":{version.Build},\"Revision\":{version.Revision}}}";
        }
    }
}
