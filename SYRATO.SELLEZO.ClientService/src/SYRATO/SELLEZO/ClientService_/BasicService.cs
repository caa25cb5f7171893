using System;
using System.Reflection;
using System.ServiceProcess;
using Common.Logging;
using Gibraltar.Agent;

namespace SYRATO.SELLEZO.ClientService
{
    /// <summary>
    /// Base-Class for BaseService
    /// 
    /// Hosts an IService as a Windows service and also stops it on the preshutdown notification
    /// 
    /// based on: https://stackoverflow.com/questions/3032510/stopping-a-windows-service-in-stoppending-shutdown-mode
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class BasicService<T> : ServiceBase where T : IService, new()
    {
        /// <summary>
        /// Flag that tells the service control manager this service accepts the pre-shutdown
        /// notification; it is OR-ed into the accepted commands.
        /// </summary>
        private const int ServiceAcceptPreshutdown = 0x100;
        /// <summary>
        /// Control code the manager sends for pre-shutdown; ServiceBase has no handler for it, so
        /// it arrives through OnCustomCommand.
        /// </summary>
        private const int ServiceControlPreshutdown = 0xf;
        private IService _service;
        private readonly ILog _log;

        public BasicService()
        {
            _log = LogManager.GetLogger<T>();
            CanHandlePowerEvent = true;

            // Required for the preshutdown event
            // Access accepted commands
            var acceptedCommandsFieldInfo = typeof(ServiceBase).GetField("acceptedCommands",
                BindingFlags.Instance | BindingFlags.NonPublic);
            // Without this field the pre-shutdown flag cannot be set, so construction fails rather
            // than run without it. Mono's ServiceBase has no such field, and mono-service sends no
            // pre-shutdown: there the service runs without it.
            if (acceptedCommandsFieldInfo == null)
            {
                if (Type.GetType("Mono.Runtime") != null)
                    return;
                throw new ApplicationException("acceptedCommands field not found");
            }

            // Keep the flags ServiceBase already set and only add pre-shutdown.
            var value = (int)acceptedCommandsFieldInfo.GetValue(this);
            acceptedCommandsFieldInfo.SetValue(this, value | ServiceAcceptPreshutdown);
        }

        protected override void OnStart(string[] args)
        {
            try
            {
                _log.Info(m => m("Dienst wird gestartet."));

                // The component is created here, not in the constructor, so a failing constructor
                // of T is logged and reported as a start failure.
                _service = new T();
                _service.Start();
            }
            catch (Exception ex)
            {
                _log.Error(m => m(ex.Message), ex);
                // A non-zero exit code tells the service control manager the start failed;
                // rethrowing keeps the service from staying running.
                ExitCode = 1064;
                throw;
            }
        }

        protected override void OnStop()
        {
            _log.Info(m => m("Dienst wird gestoppt."));
            StopTasks();
        }

        protected override void OnShutdown()
        {
            _log.Info(m => m("Dienst wird heruntergefahren."));
            StopTasks();
        }

        protected override void OnCustomCommand(int command)
        {
            if (command == ServiceControlPreshutdown)
            {
                _log.Info(m => m("PreShutdownCommand empfangen."));
                // Stop the component before Stop() so its work ends while the system is still in
                // pre-shutdown.
                StopTasks();
                Stop();
                return;
            }
            base.OnCustomCommand(command);
        }

        protected override bool OnPowerEvent(PowerBroadcastStatus powerStatus)
        {
            // Only resume after standby is handled; all other power events go straight to the base
            // class.
            if (powerStatus == PowerBroadcastStatus.ResumeSuspend)
            {
                // _service is only set once OnStart has run; before that this call would fail.
                _service.Resume();
            }

            return base.OnPowerEvent(powerStatus);
        }

        /// <summary>
        /// Stops the hosted service and ends the logging session
        /// </summary>
        private void StopTasks()
        {
            // The Loupe session is ended after the component stops so its last log entries are
            // still recorded.
            _service.Stop();

            // finally end LoupeSession
            Log.EndSession();
        }
    }
}
