using Common.Logging;
using SYRATO.CommonLoggingLoupeAdapter;
using System.ServiceProcess;

namespace SYRATO.SELLEZO.ClientService
{
    class Program
    {

        static void Main(string[] args)
        {
            // Must come first, so that any logger created afterwards writes to Loupe.
            LogManager.Adapter = new LoupeFactoryAdapter() { CurrentLevel = LogLevel.All };

            // The handler has to be attached before StartSession, because the configuration is
            // read when the session starts.
            Gibraltar.Agent.Log.Initializing += new Gibraltar.Agent.Log.InitializingEventHandler(Log_Initializing);
            Gibraltar.Agent.Log.StartSession("Start Logsession");

            // TLS 1.1 and 1.2 are added to the existing protocols without removing any, so HTTPS
            // connections made by this process can negotiate them.
            System.Net.ServicePointManager.SecurityProtocol = System.Net.ServicePointManager.SecurityProtocol
                | System.Net.SecurityProtocolType.Tls11
                | System.Net.SecurityProtocolType.Tls12;

            // Blocks until the service ends; the name and description are the ones registered with
            // Windows.
            BasicServiceStarter.Run<ClientHostSvc>("SYRATO SELLEZO Client", ServiceStartMode.Automatic, "SYRATO Software Management Center Client zur Aktualisierung Ihrer SYRATO Produkte.");
        }

        static void Log_Initializing(object sender, Gibraltar.Agent.LogInitializingEventArgs e)
        {
            e.Configuration.Publisher.ProductName = "SELLEZO";
            e.Configuration.Publisher.ApplicationName = "ClientService";
            // Turns off Loupe's logging of assembly load events, which would otherwise record
            // every loaded plug-in module.
            e.Configuration.Listener.EnableAssemblyEvents = false;
        }
    }
}
