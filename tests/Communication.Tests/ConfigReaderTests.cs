using System;
using System.Configuration;
using System.IO;
using SYRATO.SELLEZO.ConfigReader_;
using Xunit;

namespace Communication.Tests
{
    public class ConfigReaderTests
    {
        private static Configuration OpenConfig(string xml)
        {
            var file = Path.Combine(Path.GetTempPath(), "ConfigReaderTests-" + Guid.NewGuid() + ".config");
            File.WriteAllText(file, xml);
            return ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = file }, ConfigurationUserLevel.None);
        }

        [Fact]
        public void ReadsConnectionStringSettingsAndPortalAddress()
        {
            var reader = new ConfigReader(OpenConfig(@"<configuration>
  <appSettings><add key=""ActiveIp"" value=""127.0.0.1"" /><add key=""SellezoDownloadPortalAddress"" value=""http://127.0.0.1:31396/portal"" /></appSettings>
  <connectionStrings><add name=""SellezoContext"" connectionString=""Data Source=127.0.0.1,1433;Initial Catalog=SELLEZO"" /></connectionStrings>
</configuration>"));

            Assert.Equal("Data Source=127.0.0.1,1433;Initial Catalog=SELLEZO", reader.SellezoConnectionString);
            Assert.Equal("127.0.0.1", reader.GetAppSettings()["ActiveIp"]);
            Assert.Equal(2, reader.GetAppSettings().Count);
            Assert.Equal(new Uri("http://127.0.0.1:31396/portal"), reader.SellezoDownloadPortalAddress);
        }

        [Fact]
        public void MissingValuesGiveEmptyConnectionAndFallbackPortalWhoseKeyIsWritten()
        {
            var configuration = OpenConfig("<configuration />");
            var reader = new ConfigReader(configuration);

            Assert.Equal(string.Empty, reader.SellezoConnectionString);
            Assert.Equal(new Uri("https://download-portal.example"), reader.SellezoDownloadPortalAddress);
            Assert.Contains("key=\"SellezoDownloadPortalAddress\" value=\"\"", File.ReadAllText(configuration.FilePath));
        }
    }
}
