using System;
using System.Diagnostics;
using System.IO;
using Common.Logging;
using SYRATO.CommonLoggingLoupeAdapter;
using Xunit;

namespace Foundation.Tests
{
    public class LoupeAdapterTests
    {
        [Fact]
        public void Adapter_WritesMessagesFromItsLevelUpToTheSessionFile()
        {
            var adapter = new LoupeFactoryAdapter(new Common.Logging.Configuration.NameValueCollection
                { { "level", "info" }, { "product", "SELLEZO-Tests" }, { "application", "Foundation" } });
            var log = adapter.GetLogger(typeof(LoupeAdapterTests));
            log.Debug("nicht geschrieben");
            log.Info("Info-Meldung");
            log.Error("Fehler", new InvalidOperationException("kaputt"));
            LoupeLogUtility.EndSessionWithCrashedStatus("fertig");

            var file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Gibraltar", "Local Logs", "SELLEZO-Tests");
            file = Directory.GetFiles(file, "Foundation_*_" + Process.GetCurrentProcess().Id + ".log")[0];
            string text;
            using (var reader = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                text = reader.ReadToEnd();
            Assert.Contains("Information Common.Logging Foundation.Tests.LoupeAdapterTests", text);
            Assert.Contains("Info-Meldung", text);
            Assert.Contains("System.InvalidOperationException: kaputt", text);
            Assert.Contains("Session ended: Crashed fertig", text);
            Assert.DoesNotContain("nicht geschrieben", text);

            Assert.Equal(LogLevel.Off, new LoupeFactoryAdapter(new Common.Logging.Configuration.NameValueCollection { { "level", "Warnung" } }).CurrentLevel);
        }
    }
}
