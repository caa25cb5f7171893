/*
 * Opens SYRATO.config on first access and caches it, so every reader and writer of settings shares
 * one Configuration instance.
 */
namespace SYRATO.SELLEZO.Communication_
{
  using System;
  using System.Configuration;
  using System.IO;

  using System.Web;

  using Microsoft.Win32;

  public static class StaticConfig
  {
    private static Configuration _configuration;

    public static Configuration Configuration => _configuration ?? (_configuration = OpenConfig());

    private static Configuration OpenConfig()
    {
      // Under ASP.NET hosting, AppDomainAppId is set and the file is taken from the web
      // application root; otherwise it comes from the application's base directory.
      var desiredPath =
        HttpRuntime.AppDomainAppId != null
          ? Path.Combine(HttpRuntime.AppDomainAppPath, "SYRATO.config")
          : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SYRATO.config");

      var map = new ExeConfigurationFileMap
      {
        ExeConfigFilename = desiredPath
      };

      return ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
    }
  }
}
