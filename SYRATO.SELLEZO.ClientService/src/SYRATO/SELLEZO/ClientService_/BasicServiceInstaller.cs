/*
 * Builds a transacted installer that registers or removes the running program as a service under
 * the LocalSystem account, with the display name equal to the service name. Install and Uninstall
 * each build a fresh installer through CreateInstaller and then run it.
 */
using System.Collections;
using System.Configuration.Install;
using System.Reflection;
using System.ServiceProcess;

namespace SYRATO.SELLEZO.ClientService
{
    /// <summary>
    /// Basic Implementation of ServiceInstaller
    /// </summary>
    internal static class BasicServiceInstaller
    {
        public static void Install(
            string serviceName,
            ServiceStartMode startType,
            string serviceDescription = "")
        {
            var installer = CreateInstaller(serviceName, startType, serviceDescription);
            // The empty Hashtable receives the saved state of the install; within the
            // TransactedInstaller, a failure rolls back what was already done.
            installer.Install(new Hashtable());
        }

        public static void Uninstall(string serviceName)
        {
            var installer = CreateInstaller(serviceName, ServiceStartMode.Automatic);
            installer.Uninstall(null);
        }

        private static Installer CreateInstaller(
            string serviceName,
            ServiceStartMode startType, string serviceDescription = "")
        {
            var serviceInstaller = new ServiceInstaller
            {
                ServiceName = serviceName,
                DisplayName = serviceName,
                Description = serviceDescription,
                StartType = startType
            };

            var processInstaller = new ServiceProcessInstaller
            {
                Account = ServiceAccount.LocalSystem
            };

            var installer = new TransactedInstaller();
            // Both installers run in one transaction, so a failure of either one undoes both.
            installer.Installers.Add(serviceInstaller);
            installer.Installers.Add(processInstaller);

            // Install output is written to a log file named after the service, next to the working
            // directory.
            // No further command-line options; an empty list, since Mono's InstallContext fails on null.
            var context = new InstallContext(serviceName + ".install.log", new string[0]);
            // The entry assembly's path becomes the registered executable, so the program installs
            // itself.
            context.Parameters["assemblypath"] = Assembly.GetEntryAssembly().Location;
            installer.Context = context;

            return installer;
        }
    }
}
