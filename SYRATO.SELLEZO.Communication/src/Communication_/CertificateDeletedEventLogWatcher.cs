/*
 * Watches the Windows Application log for Microsoft-Windows-CAPI2 events with ID 4108. When such
 * an event carries the fixed thumbprint string, it reinstalls the certificate through
 * CertificateStoreManager.InstallCertificate. CreateWatcher is the entry point, and any failure,
 * whether in creating the watcher or in handling an event, is logged as a warning and never thrown
 * to the caller.
 */
using Common.Logging;
using System;
using System.Diagnostics.Eventing.Reader;
using System.Linq;

namespace SYRATO.SELLEZO.Communication_
{
    public static class CertificateDeletedEventLogWatcher
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(CertificateDeletedEventLogWatcher));

        public static void CreateWatcher()
        {
            try
            {
                CreateEventLogWatcher();
            }
            catch (Exception e)
            {
                // Mono's System.Core has no EventLogWatcher, so CreateEventLogWatcher (and the lambdas of this
                // class) cannot even be loaded there.
                Log.Warn("EventWatcher konnte nicht erfolgreich erzeugt werden.", e);
            }
        }

        private static void CreateEventLogWatcher()
        {
            try
            {
                string eventQuery = "*[System[Provider[@Name='Microsoft-Windows-CAPI2'] and (EventID=4108)]]";
                // Enabled = true starts the subscription at once; without a bookmark, only events
                // written from now on are reported, not entries already in the log.
                var watcher = new EventLogWatcher(new System.Diagnostics.Eventing.Reader.EventLogQuery("Application", PathType.LogName, eventQuery)) { Enabled = true };
                watcher.EventRecordWritten += (sender, e) =>
                {
                    try
                    {
                        // Every event property is checked: non-string values are skipped, and
                        // strings are compared ignoring case against the thumbprint that
                        // CustomClientCertificateValidator also accepts.
                        if (e.EventRecord.Properties.Any(x => x.Value is string s && s.Equals("966675ECFFFD03748BDC786E0316CB691F232C2F", StringComparison.InvariantCultureIgnoreCase)))
                        {
                            Log.Info(m => m("Das Zertifikat von SYRATO wurde gelöscht, starte Reinstall."));
                            CertificateStoreManager.InstallCertificate();
                            Log.Info(m => m("Reinstall der SYRATO-Zertifikats abgeschlossen."));
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Warn(m => m("Fehler bei der Reaktion auf das CAPI2 Event"), ex);
                    }
                };
            }
            catch (Exception e)
            {
                Log.Warn(m => m("EventWatcher konnte nicht erfolgreich erzeugt werden."), e);
            }
        }
    }
}
