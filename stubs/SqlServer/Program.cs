// SQL Server stand-in (not Microsoft code): a TDS 7.4 endpoint for Mono's System.Data.SqlClient that hands every
// statement to PostgreSQL through Npgsql. It answers only what the SELLEZO code sends (see Translator.cs).
// Settings (command line "--port N --pg CONNSTRING" or environment SQLSTANDIN_PORT / SQLSTANDIN_PG):
//   port: TCP port on 127.0.0.1 (default 1433); pg: Npgsql connection string of the PostgreSQL cluster
//   (default "Host=127.0.0.1;Port=54329;Username=postgres"), whose database name is replaced per SQL Server database.
//   SQLSTANDIN_BACKUPDIR: the instance's default backup directory; SQLSTANDIN_TRACE=1 logs every statement to stderr.
// A SQL Browser answer on UDP 127.0.0.1:1434 (SQLSTANDIN_BROWSER_PORT) points named instances ("host\SQLEXPRESS") at the port.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace SqlServerStandIn
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            var port = int.Parse(Environment.GetEnvironmentVariable("SQLSTANDIN_PORT") ?? "1433");
            var pg = Environment.GetEnvironmentVariable("SQLSTANDIN_PG") ?? "Host=127.0.0.1;Port=54329;Username=postgres";
            for (var i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--port") port = int.Parse(args[i + 1]);
                else if (args[i] == "--pg") pg = args[i + 1];
            }

            Backend.Init(pg);
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:" + port);
            new Thread(() => Browser(int.Parse(Environment.GetEnvironmentVariable("SQLSTANDIN_BROWSER_PORT") ?? "1434"), port)) { IsBackground = true }.Start();
            var spid = 51;
            while (true)
            {
                var client = listener.AcceptTcpClient();
                client.NoDelay = true;
                var session = new TdsSession(client, Interlocked.Increment(ref spid));
                new Thread(session.Run) { IsBackground = true }.Start();
            }
        }

        // SQL Server Browser: a CLNT_UCAST_INST request (0x04, instance name) is answered with the TCP port for any instance.
        private static void Browser(int udpPort, int tcpPort)
        {
            try
            {
                using var udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, udpPort));
                while (true)
                {
                    var from = new IPEndPoint(IPAddress.Any, 0);
                    var req = udp.Receive(ref from);
                    if (req.Length == 0 || (req[0] != 0x04 && req[0] != 0x03 && req[0] != 0x02)) continue;
                    var instance = req[0] == 0x04 ? System.Text.Encoding.ASCII.GetString(req, 1, req.Length - 1).TrimEnd('\0') : "MSSQLSERVER";
                    var text = "ServerName;" + Backend.ServerName + ";InstanceName;" + instance + ";IsClustered;No;Version;13.0.4001.0;tcp;" + tcpPort + ";;";
                    var body = System.Text.Encoding.ASCII.GetBytes(text);
                    var resp = new byte[3 + body.Length];
                    resp[0] = 0x05; resp[1] = (byte)body.Length; resp[2] = (byte)(body.Length >> 8);
                    Array.Copy(body, 0, resp, 3, body.Length);
                    udp.Send(resp, resp.Length, from);
                }
            }
            catch (Exception e) { Backend.Log("SQL Browser stand-in not started: " + e.Message); }
        }
    }
}
