// SQL Server stand-in (not Microsoft code): a TDS 7.4 endpoint for Mono's System.Data.SqlClient that hands every
// statement to PostgreSQL through Npgsql. It answers only what the SELLEZO code sends (see Translator.cs).
// Settings (command line "--port N --pg CONNSTRING" or environment SQLSTANDIN_PORT / SQLSTANDIN_PG):
//   port: TCP port on 127.0.0.1 (default 1433); pg: Npgsql connection string of the PostgreSQL cluster
//   (default "Host=127.0.0.1;Port=54329;Username=postgres"), whose database name is replaced per SQL Server database.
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
            var spid = 51;
            while (true)
            {
                var client = listener.AcceptTcpClient();
                client.NoDelay = true;
                var session = new TdsSession(client, Interlocked.Increment(ref spid));
                new Thread(session.Run) { IsBackground = true }.Start();
            }
        }
    }
}
