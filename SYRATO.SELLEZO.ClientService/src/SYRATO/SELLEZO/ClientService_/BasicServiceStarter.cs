using System;
using System.Configuration.Install;
using System.Diagnostics;
using System.Linq;
using System.ServiceProcess;
using Common.Logging;

namespace SYRATO.SELLEZO.ClientService
{
    /// <summary>
    /// Basic Class for ServiceStarter
    /// </summary>
    public static class BasicServiceStarter
    {
        private static ILog _log;

        /// <summary>
        /// MainEntry-Point
        /// </summary>
        /// <param name="serviceName">String with the name of the Service</param>
        /// <param name="startType">StartType (Auto,Manual etc.)</param>
        /// <param name="serviceDescription">Fancy Info shown on Windows-Services</param>
        /// <typeparam name="T">BasicService or derived Class</typeparam>
        public static void Run<T>(
            string serviceName,
            ServiceStartMode startType,
            string serviceDescription = "")
            where T : IService, new()
        {
            _log = LogManager.GetLogger(typeof(BasicServiceStarter));

            AppDomain.CurrentDomain.UnhandledException += (s, e) =>
            {
                // Writing to the event log only works when a source with the service name exists;
                // otherwise only the logger records the fatal error.
                if (EventLog.SourceExists(serviceName))
                {
                    EventLog.WriteEntry(
                        serviceName,
                        $"Fatal Exception : {Environment.NewLine}{e.ExceptionObject}",
                        EventLogEntryType.Error);
                }
                _log.Fatal(m => m(e.ExceptionObject.ToString()), (Exception)e.ExceptionObject);
            };

            // A console start is interactive; the service control manager starts the process
            // non-interactively. Mono always reports UserInteractive as false, so there a plain
            // "mono x.exe" start (not one by mono-service, whose program is the first command-line
            // argument) counts as a console start.
            if (Environment.UserInteractive || Type.GetType("Mono.Runtime") != null
                && !System.IO.Path.GetFileName(Environment.GetCommandLineArgs()[0]).StartsWith("mono-service", StringComparison.OrdinalIgnoreCase))
            {
                // Only the first argument counts; with none the component is hosted in the
                // console.
                var arg = Environment.GetCommandLineArgs()
                    .Skip(1)
                    .FirstOrDefault() ?? "";
                // Arguments match regardless of case, e.g. "I" or "INSTALL".
                switch (arg.ToLower())
                {
                    case "i":
                    case "install":
                        Console.WriteLine("Installiere " + serviceName);
                        BasicServiceInstaller.Install(serviceName, startType, serviceDescription);
                        break;
                    case "u":
                    case "uninstall":
                        Console.WriteLine("Deinstalliere " + serviceName);
                        BasicServiceInstaller.Uninstall(serviceName);
                        break;
                    default:
                        // The console path runs T directly, without BasicService, so stop,
                        // shutdown and power events are not handled here.
                        var service = new T();
                        service.Start();
                        Console.WriteLine(serviceName + " wird gehostet, drücken Sie eine Taste, um zu beenden.");
                        // Any key only returns from Run; the component is not stopped before the
                        // process ends.
                        Console.ReadKey();
                        break;
                }
            }
            else
            {
                _log.Info(m => m("{0} wird gestartet.", serviceName));
                // CanStop and CanShutdown are set here so OnStop and OnShutdown are invoked;
                // pre-shutdown is enabled in the BasicService constructor.
                ServiceBase.Run(new BasicService<T>
                {
                    ServiceName = serviceName,
                    CanStop = true,
                    CanShutdown = true
                });
            }
        }
    }
}
