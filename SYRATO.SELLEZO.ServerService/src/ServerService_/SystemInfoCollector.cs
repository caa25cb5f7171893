/*
 * Asks the server-app service to save historical system info on a timer started in the
 * constructor. The first save comes three minutes after construction. Each run then sets the
 * interval to one day, so later saves come daily. Failures are logged as warnings and swallowed,
 * so the timer keeps firing.
 */
using System;
using System.ServiceModel;
using System.Timers;
using Common.Logging;
using SYRATO.SELLEZO.OperationContracts_;
using SYRATO.SELLEZO.OperationContracts_.Server;
using SYRATO.SELLEZO.ServerComponents_;
using Timer = System.Timers.Timer;

namespace SYRATO.SELLEZO.ServerService_
{
    internal class SystemInfoCollector : ISystemInfoCollector
    {
        #region Fields

        private readonly IServerAppToServerSvc _serverAppToServerSvc;
        private readonly Timer _systemInfoCollectorTimer;
        private readonly ILog _log = LogManager.GetLogger<SystemInfoCollector>();
        #endregion Fields

        #region Constructors

        public SystemInfoCollector(
            IServerAppToServerSvc serverAppToServerSvc)
        {
            _log.Trace(m => m("Ctor {0}", nameof(SystemInfoCollector)));
            _serverAppToServerSvc = serverAppToServerSvc;

            // AutoReset defaults to true, so the timer repeats rather than firing once.
            _systemInfoCollectorTimer = new Timer(TimeSpan.FromMinutes(3).TotalMilliseconds);
            _systemInfoCollectorTimer.Elapsed += (object sender, ElapsedEventArgs args) => CyclicSaveSystemInfo();
            _systemInfoCollectorTimer.Start();
        }

        #endregion Constructors

        #region Public Methods

        public void CyclicSaveSystemInfo()
        {
            try
            {
                _log.Trace(m => m("Called {0}", nameof(CyclicSaveSystemInfo)));
                // Set before the save so the daily interval holds even if the save throws.
                // Changing Interval on a running timer restarts its countdown, so the next run is
                // one day from this point.
                _systemInfoCollectorTimer.Interval = TimeSpan.FromDays(1).TotalMilliseconds;

                _serverAppToServerSvc.SaveSystemInfoHistorical();
            }
            catch (Exception e)
            {
                _log.Warn(m => m("Error in {0}", nameof(CyclicSaveSystemInfo)), e);
            }
        }

        #endregion Public Methods
    }
}
