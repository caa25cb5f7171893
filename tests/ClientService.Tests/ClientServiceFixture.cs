using System;
using System.CodeDom.Compiler;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.ServiceModel;
using System.Threading.Tasks;
using Microsoft.AspNet.SignalR;
using Microsoft.AspNet.SignalR.Client;
using Microsoft.AspNet.SignalR.Hubs;
using Microsoft.Owin.Hosting;
using Newtonsoft.Json.Linq;
using Owin;
using SimpleInjector;
using SYRATO.ModuleLoader_;
using SYRATO.SELLEZO.Communication_;
using SYRATO.SELLEZO.OperationContracts_.Client;
using SYRATO.SELLEZO.OperationContracts_.Server;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.SELLEZO.ClientService.Tests
{
    /// <summary>OWIN startup as the ServerService's: the hubs of SYRATO.SELLEZO.SignalRComponents, resolved by their module container.</summary>
    public class Startup
    {
        internal static Container Container;

        public void Configuration(IAppBuilder app)
        {
            var resolver = new DefaultDependencyResolver();
            resolver.Register(typeof(IHubActivator), () => new ContainerHubActivator());
            app.MapSignalR(new HubConfiguration { Resolver = resolver, EnableDetailedErrors = true });
        }

        private class ContainerHubActivator : IHubActivator
        {
            public IHub Create(HubDescriptor descriptor) => (IHub)Container.GetInstance(descriptor.HubType);
        }
    }

    /// <summary>The server's file service as far as the client uses it: the setups by id.</summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class SetupFileSvc : IFileSvc
    {
        public readonly ConcurrentDictionary<Guid, byte[]> Files = new ConcurrentDictionary<Guid, byte[]>();
        public Stream Download(Guid id) => new MemoryStream(Files[id]);
        public Guid Upload(Stream stream) => throw new NotSupportedException();
        public FileInformationDto AddOrUpdateFileInformation(SimpleFileInformation fileInformationsParams) => throw new NotSupportedException();
        public PingResponse Ping() => new PingResponse();
    }

    /// <summary>
    /// Starts, as ClientHostSvc does, the client's modules and its ClientSvcSignalR, against the real hubs
    /// (https://127.0.0.1:31350/, certificate trusted through XDG_CONFIG_HOME) and a "server-service" connection
    /// that records what reaches it, the way ServerSvcSignalR listens.
    /// </summary>
    public sealed class ClientServiceFixture : IDisposable
    {
        public static readonly string Work = Path.Combine(Path.GetTempPath(), "sellezo-client-tests-" + Process.GetCurrentProcess().Id);
        public readonly string MachineName = Dns.GetHostName();
        public readonly SetupFileSvc FileSvc = new SetupFileSvc();
        public readonly Container Container = new Container();
        public readonly ClientSvcSignalR Client;
        public readonly string SetupExe;
        private readonly IDisposable _webApp;
        private readonly ServiceHost _fileHost;
        private readonly HubConnection _server;
        private readonly List<(string Name, JToken[] Args)> _received = new List<(string, JToken[])>();
        public IHubProxy ToClient;

        static ClientServiceFixture()
        {
            Directory.CreateDirectory(Work);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Work, "config"));
            Environment.SetEnvironmentVariable("SELLEZO_WINDOWS_STUBS", Path.Combine(Work, "windows"));
        }

        public ClientServiceFixture()
        {
            MakeHttpsCertificate(31350);
            var directory = AppDomain.CurrentDomain.BaseDirectory;
            var hubs = new Container();
            hubs.LoadModules(directory, "SYRATO.SELLEZO.SignalRComponents.dll");
            Startup.Container = hubs;
            _webApp = WebApp.Start("https://127.0.0.1:31350/");

            _fileHost = BaseServiceHostFactory.CreateBaseServiceHost(FileSvc, ServiceAddresses.FileServiceTcpBase);
            _fileHost.AddSecureTcpStreamingEndpoint<IFileSvc>(ServiceAddresses.FileServiceTcpUri);
            _fileHost.Open();

            _server = new HubConnection("https://127.0.0.1:31350/");
            ToClient = _server.CreateHubProxy("ServerSvcToClientSvcHub");
            var toServer = _server.CreateHubProxy("ClientSvcToServerSvcHub");
            foreach (var method in new[] { "SendClientStatus", "notifyLogOffUsers", "notifyUserSessions", "NotifyRestartService" })
                ToClient.Subscribe(method).Received += args => Record("toClient." + method, args);
            foreach (var method in new[] { "SendClient", "SendClientStatus", "SendClientHeartbeat", "SendClientRegAsmPossible", "TaskEventRecordWritten", "SendInstalledSyratoSoftwares", "SendAdminUserUsageInfo" })
                toServer.Subscribe(method).Received += args => Record("toServer." + method, args);
            _server.Start().Wait();
            ToClient.Invoke("RegisterServerSvc", "SERVER").Wait();

            SetupExe = CompileSetup();

            // The modules of the client's folder (ClientHostSvc: "SYRATO.SELLEZO.*Components.dll"; this folder also
            // holds the hubs' module, so the two client modules are named).
            Container.LoadModules(directory, "SYRATO.SELLEZO.ClientComponents.dll");
            Container.LoadModules(directory, "SYRATO.SELLEZO.SharedComponents.dll");
            Container.RegisterSingleton<IClientSvcSignalR, ClientSvcSignalR>();
            Client = (ClientSvcSignalR)Container.GetInstance<IClientSvcSignalR>();
            Client.InitServerSvcToClientSvcProxy().Wait();
            Next("toServer.SendClient");
            Next("toServer.SendClientStatus");
        }

        /// <summary>The first recorded message of that name (hub.method) that satisfies the condition, taken out.</summary>
        public JToken[] Next(string name, Func<JToken[], bool> condition = null, int seconds = 30)
        {
            var end = DateTime.Now.AddSeconds(seconds);
            do
            {
                lock (_received)
                {
                    var message = _received.FirstOrDefault(x => x.Name == name && (condition == null || condition(x.Args)));
                    if (message.Name != null)
                    {
                        _received.Remove(message);
                        return message.Args;
                    }
                }
                System.Threading.Thread.Sleep(50);
            } while (DateTime.Now < end);
            throw new TimeoutException(name + " kam nicht an");
        }

        public void Drain()
        {
            lock (_received)
                _received.Clear();
        }

        private void Record(string name, IList<JToken> args)
        {
            lock (_received)
                _received.Add((name, args.ToArray()));
        }

        public static string Run(string file, string arguments)
        {
            var process = Process.Start(new ProcessStartInfo(file, arguments) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
            var output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            if (process.ExitCode != 0)
                throw new InvalidOperationException(file + " " + arguments + ": " + process.StandardError.ReadToEnd());
            return output.Trim();
        }

        public static string Script(string name, string body)
        {
            var path = Path.Combine(Work, name);
            File.WriteAllText(path, "#!/bin/sh\n" + body + "\n");
            Run("chmod", "+x \"" + path + "\"");
            return path;
        }

        private static void MakeHttpsCertificate(int port)
        {
            var tls = Path.Combine(Work, "tls");
            Directory.CreateDirectory(tls);
            // Mono hands the key to BoringSSL as DER with each part at its full PVK length; BoringSSL refuses a part
            // that so begins with a needless zero byte (some keys in a hundred) and the handshake fails: make a new one.
            do
            {
                Run("openssl", $"req -x509 -newkey rsa:2048 -nodes -days 2 -keyout {tls}/key.pem -out {tls}/cert.pem -subj /CN=127.0.0.1 -addext subjectAltName=IP:127.0.0.1");
                Run("openssl", $"rsa -in {tls}/key.pem -outform PVK -pvk-none -out {tls}/key.pvk");
            } while (HasNeedlessZero(File.ReadAllBytes($"{tls}/key.pvk")));
            Run("openssl", $"x509 -in {tls}/cert.pem -outform DER -out {tls}/cert.cer");
            Run("httpcfg", $"-add -port {port} -pvk {tls}/key.pvk -cert {tls}/cert.cer");
            var trust = Path.Combine(Work, "config", ".mono", "new-certs", "Trust");
            Directory.CreateDirectory(trust);
            File.Copy(Path.Combine(tls, "cert.pem"), Path.Combine(trust, Run("openssl", $"x509 -in {tls}/cert.pem -hash -noout") + ".0"), true);
        }

        /// <summary>Whether a part of the PVK key (little-endian: modulus, p, q, dp, dq, 1/q mod p, d) has a zero top byte over one below 0x80.</summary>
        private static bool HasNeedlessZero(byte[] pvk)
        {
            var length = BitConverter.ToInt32(pvk, 36) / 8;
            var end = 44;
            foreach (var part in new[] { length, length / 2, length / 2, length / 2, length / 2, length / 2, length })
            {
                end += part;
                if (pvk[end - 1] == 0 && pvk[end - 2] < 0x80)
                    return true;
            }
            return false;
        }

        /// <summary>A setup program: writes its first argument's file after sleeping arg 3 ms and exits with arg 2.</summary>
        private static string CompileSetup()
        {
            var path = Path.Combine(Work, "ZZSetup.exe");
            var result = CodeDomProvider.CreateProvider("CSharp").CompileAssemblyFromSource(new CompilerParameters { GenerateExecutable = true, OutputAssembly = path },
                "class Setup { static int Main(string[] a) { System.Threading.Thread.Sleep(int.Parse(a[2])); System.IO.File.WriteAllText(a[0], \"installiert\"); return int.Parse(a[1]); } }");
            if (result.Errors.HasErrors)
                throw new InvalidOperationException(string.Join("\n", result.Errors.Cast<CompilerError>()));
            return path;
        }

        public void Dispose()
        {
            try
            {
                Client.DisconnectSignalR();
                _server.Dispose();
                _fileHost.Abort();
                _webApp.Dispose();
            }
            finally
            {
                Directory.Delete(Work, true);
            }
        }
    }
}
