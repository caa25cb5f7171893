/*
 * Sends the online license service a report built from the server service: the PCs without
 * Sellezo, with duplicates dropped by name, plus the OSA Sellezo IDs. The constructor sends once
 * right away and starts a one-day timer whose ticks send again. CyclicTransmission skips any call
 * that comes less than a day, minus a minute, after the last successful send, tracked in a static
 * timestamp. ModuleInit registers this transmitter and a system-information transmitter as
 * container singletons.
 */
using Common.Logging;
using SYRATO.SELLEZO.OperationContracts_.Server;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using System.ComponentModel.Composition;
using MoreLinq;
using System;
using System.Linq;
using System.Timers;
using SYRATO.LicensingContracts_;
using SYRATO.ModuleLoader_;
using SimpleInjector;

namespace SYRATO.SELLEZO.InformationTransmitter_
{
    public class ApplogInfoTransmitter : IApplogInfoTransmitter
    {
        private const double INTERVAL_DAYS = 1;

        private readonly IServerAppToServerSvc _serverAppToServerSvc;
        private readonly IOnlineLicenseServiceSellezo _onlineLicenseServiceSellezo;
        private readonly ILog _log;


        public ApplogInfoTransmitter(IServerAppToServerSvc serverAppToServerSvc, IOnlineLicenseServiceSellezo onlineLicenseServiceSellezo)
        {
            _serverAppToServerSvc = serverAppToServerSvc;
            _onlineLicenseServiceSellezo = onlineLicenseServiceSellezo;
            _log = LogManager.GetLogger<ApplogInfoTransmitter>();

            // The first tick comes one full interval after Start, so the direct call below covers
            // the start-up send.
            var transmitTimer = new Timer(TimeSpan.FromDays(INTERVAL_DAYS).TotalMilliseconds);
            transmitTimer.Elapsed += TransmitTimerOnElapsed;
            transmitTimer.Start();
            CyclicTransmission();
        }

        private void TransmitTimerOnElapsed(object sender, ElapsedEventArgs e)
        {
            CyclicTransmission();
        }

        /// <summary>
        /// Static, so all instances share it. Starting one day back lets the first call pass the
        /// check. It changes only after a successful send, so a failed send is retried on the next
        /// call.
        /// </summary>
        private static DateTime _lastTransmition = DateTime.Now.AddDays(-1);
        public void CyclicTransmission()
        {
            try
            {
                var now = DateTime.Now;

                // Stops a second send within a day, for example on resume soon after the last one. A tick
                // comes one interval after the timer started, a moment less than a day after the send time
                // taken then, so a minute's leeway keeps the daily tick from being skipped.
                if ((now - _lastTransmition).TotalDays < INTERVAL_DAYS - TimeSpan.FromMinutes(1).TotalDays)
                    return;

                // DistinctBy keeps the first PC seen for each Name.
                var pcsWithoutSellezo = _serverAppToServerSvc.GetPcsWithoutSellezo()
                    .DistinctBy(x => x.Name)
                    .ToArray();
                var osaSellezoIds = _serverAppToServerSvc.GetOsaSellezoIds();

                var dto = new UpdateCustomerInfoDto
                {
                    OsaSellezoDto = osaSellezoIds,
                    PcsWithoutSellezo = pcsWithoutSellezo
                };

                _onlineLicenseServiceSellezo.TransmitClientsWithoutSellezo(dto);

                _lastTransmition = now;
            }
            catch (Exception exception)
            {
                // Errors are logged as warnings and swallowed, so a failure never reaches the
                // timer thread or the constructor.
                _log.Warn("Error in ApplogInfoTransmitter", exception);
            }

        }
    }

    [Export(typeof(IModuleInit))]
    public class ModuleInit : IModuleInit
    {
        public void Initialize(Container container)
        {
            // As singletons, the constructor runs once, on the first resolve, so only one timer
            // and one start-up send are created.
            container.Register<ISystemInformationTransmitter, SystemInformationTransmitter>(Lifestyle.Singleton);
            container.Register<IApplogInfoTransmitter, ApplogInfoTransmitter>(Lifestyle.Singleton);
        }
    }
}
