/*
 * Routes Common.Logging through the Loupe adapter, names the Loupe session and starts it, enables
 * TLS 1.1 and 1.2, then runs ServerHostSvc as an automatically starting service.
 */
using Gibraltar.Agent;
using SYRATO.CommonLoggingLoupeAdapter;
using Common.Logging;
using SYRATO.SELLEZO.ClientService;

namespace SYRATO.SELLEZO.ServerService_ {
	class Program {
		static void Main(string[] args) {
            // Gibraltar und ServerService
            LogManager.Adapter = new LoupeFactoryAdapter() { CurrentLevel = LogLevel.All };
            // Subscribed before StartSession so the configuration handler can run when Loupe
            // initializes.
            Log.Initializing += Log_Initializing;
            Log.StartSession("Start Logsession");

		    // The |= adds both protocols to those already enabled instead of replacing them.
		    System.Net.ServicePointManager.SecurityProtocol |= System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;

            BasicServiceStarter.Run<ServerHostSvc>("SYRATO SELLEZO Server", System.ServiceProcess.ServiceStartMode.Automatic, "SYRATO Software Management Center Server zur Aktualisierung Ihrer SYRATO Produkte.");
		}

        private static void Log_Initializing(object sender, LogInitializingEventArgs e)
        {
            e.Configuration.Publisher.ProductName = "SELLEZO";
            e.Configuration.Publisher.ApplicationName = "ServerService";
            e.Configuration.Listener.EnableAssemblyEvents = false;
        }
	}
}
