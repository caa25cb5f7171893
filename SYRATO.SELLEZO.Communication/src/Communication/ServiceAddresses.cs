/*
 * Central table of the addresses the services listen on and clients connect to. Each TCP and HTTPS
 * address joins one host IP with a fixed port and path. The IP is resolved once per process, from
 * the ActiveIp setting or else from the outbound network interface. Pipe addresses come from
 * PipeUri and depend on BindingFactory. Settings are read from and written to the shared
 * StaticConfig.Configuration: the discovery scope, an explicit server address and the WMI switch.
 * All addresses are static readonly fields, so they are built during type initialization, and a
 * failed IP detection fails that initialization.
 */
using System;
using System.Configuration;
using System.Net.Sockets;
using SYRATO.ConnectionInfoServiceShared;
using SYRATO.SELLEZO.OperationContracts_.Client;

namespace SYRATO.SELLEZO.Communication_
{
  using Common.Logging;

  public class ServiceAddresses
  {
    public const string NetTcpScheme = "net.tcp";

    private const string PipeHostName = "localhost";

    public const string LocalhostIp = "127.0.0.1";

    private const string SellezoServerAddressSettingKey = "SELLEZO_ServerAddress";
    private const string SellezoScropSettingKey = "SELLEZO_Scope";
    public const string ActiveIpSettingKey = "ActiveIp";
    public const string WmiSoftwareSearchEnabledKey = "Wmi";

    private const string SellezoClientSvcPath = "SELLEZOClientSvc";
    private const string SellezoClientSvcTcpPath = "SELLEZOClientSvc/tcp";
    private const string SellezoServerSvcPath = "SELLEZOServer";
    private const string SellezoServerSvcPipePath = "SELLEZOServer/pipe";
    private const string SellezoServerSvcTcpPath = "SELLEZOServer/tcp";
    private const string SellezoServerAppPath = "SELLEZOServerApp";
    private const string SellezoServerAppPipePath = "SELLEZOServerApp/pipe";
    private const string ConnectionInfoServicePath = "ConnectionInfoService";
    private const string ConnectionInfoServiceClientPath = "ConnectionInfoService/client";
    private const string ConnectionInfoServiceAdminPath = "ConnectionInfoService/admin";
    private const string ConnectionInfoServiceAdminPipePath = "ConnectionInfoService/pipe";
    private const string TseApiPath = "TseApi";
    private const string LicenseServerPath = "LicenseServer";
    private const string LicenseServerPipePath = "LicenseServer/pipe";
    private const string AuthenticationServerPath = "AuthenticationServer";
    private const string AuthenticationServerTcpPath = "AuthenticationServer/tcp";
    private const string AuthenticationServerPipePath = "AuthenticationServer/pipe";
    private const string FileServerPath = "FileServer";
    public const string FileServerTcpPath = "FileServer/tcp";
    private const string FileServerPipePath = "FileServer/pipe";
    private const string EndpointsServicePath = "Endpoints";
    private const string EndpointsServicePipePath = "Endpoints/pipe";

    /// <summary>
    /// The TCP, HTTPS, UDP and pipe ports declared here are all distinct; a Base field and its Uri
    /// partner share one port and differ only in path.
    /// </summary>
    private const int SellezoClientTcpPort = 31337;
    private const int SellezoServerSvcTcpPort = 31338;
    private const int ConnectionInfoServiceTcpPort = 31339;
    private const int AuthenticationServiceTcpPort = 31341;
    public const int FileServicePort = 31342;

    internal const int ConnectionInfoServiceHttpsPort = 31345;
    internal const int AuthenticationServiceHttpsPort = 31346;
    internal const int SignalRPort = 31350;
    public const int UdpBroadcastDiscoveryListenerPort = 31347;
    internal const int TseApiHttpsPort = 31348;

    // Under Mono the pipes run over TCP on 127.0.0.1 (BindingFactory), one port per pipe base address.
    private const int ClientSvcPipePort = 31360;
    private const int ServerSvcPipePort = 31361;
    private const int ServerAppPipePort = 31362;
    private const int ConnectionInfoServicePipePort = 31363;
    private const int LicenseServerPipePort = 31364;
    private const int AuthenticationServerPipePort = 31365;
    private const int FileServerPipePort = 31366;
    private const int EndpointsServicePipePort = 31367;

    /// <summary>
    /// Log and the lazy settings must stay declared above the Uri fields, because static
    /// initializers run in textual order and the Uri initializers call GetConfiguredIp; declared
    /// later, these fields would still be null at that point.
    /// </summary>
    private static readonly ILog Log = LogManager.GetLogger<ServiceAddresses>();

    private static readonly Lazy<string> ConfiguredActiveIp = new Lazy<string>(
      () =>
        {
          // A missing or blank ActiveIp yields null so GetConfiguredIp falls back to detection;
          // the setting is read once and later edits to the file are not seen.
          var ip = TryGetAppSetting(StaticConfig.Configuration, ActiveIpSettingKey);
          return string.IsNullOrWhiteSpace(ip) ? null : ip;
        });

    /// <summary>
    /// Any non-blank value enables the search, except "false" and "0".
    /// </summary>
    private static readonly Lazy<bool> ConfiguredWmiSoftwareSearch = new Lazy<bool>(
      () =>
        {
          var wmi = TryGetAppSetting(StaticConfig.Configuration, WmiSoftwareSearchEnabledKey)?.Trim();
          // Example: " FALSE " is trimmed and compared case-insensitively, so it disables the
          // search, while "no" or "yes" enables it.
          return !string.IsNullOrEmpty(wmi) && wmi != "0" && !wmi.Equals("false", StringComparison.OrdinalIgnoreCase);
        });

    /// <summary>
    /// Connecting a UDP socket sends no packet, but it makes the OS pick a route and bind a local
    /// endpoint; the IPv4 address of that endpoint is the address of the interface used for
    /// outbound traffic.
    /// </summary>
    private static readonly Lazy<string> DetectedIp = new Lazy<string>(
      () =>
        {
          try
          {
            using (
              var socket = new Socket(
                AddressFamily.InterNetwork,
                SocketType.Dgram,
                ProtocolType.IP))
            {
              try
              {
                socket.Connect("8.8.8.8", 65530);
              }
              catch (Exception)
              {
                // fallback for networks without internet connection
                socket.EnableBroadcast = true;
                // With broadcast enabled, the limited broadcast address gives the OS a route even
                // without a default gateway, so a local endpoint still gets bound.
                socket.Connect("255.255.255.255", 65530);
              }

              return (socket.LocalEndPoint as System.Net.IPEndPoint)?.Address.ToString();
            }
          }
          catch (Exception e)
          {
            // The failure is rethrown, and Lazy caches the exception, so every later Value access
            // throws again, and the Uri field initializers that call GetConfiguredIp fail with it.
            Log.Fatal(m => m("Es konnte keine IP-Adresse ermittelt werden."), e);
            throw;
          }
        });

    /// <summary>
    /// An explicit ActiveIp setting takes precedence; detection runs only when that setting is
    /// absent or blank, and both results are cached for the life of the process.
    /// </summary>
    public static string GetConfiguredIp()
    {
      if (ConfiguredActiveIp.Value != null)
      {
        return ConfiguredActiveIp.Value;
      }

      return DetectedIp.Value;
    }

    public static bool IsWmiSettingEnabled()
    {
      return ConfiguredWmiSoftwareSearch.Value;
    }

    /// <summary>
    /// Pipe addresses use localhost and port -1, which UriBuilder treats as no port, since named
    /// pipes are local only (under Mono, loopback TCP addresses instead; see PipeUri).
    /// </summary>
    public static readonly Uri ClientSvcPipeBase = PipeUri(ClientSvcPipePort, SellezoClientSvcPath);
    public static readonly Uri ClientSvcTcpBase = new UriBuilder(Uri.UriSchemeNetTcp, GetConfiguredIp(), SellezoClientTcpPort, SellezoClientSvcPath).Uri;
    public static readonly Uri ClientSvcTcpUri = new UriBuilder(Uri.UriSchemeNetTcp, GetConfiguredIp(), SellezoClientTcpPort, SellezoClientSvcTcpPath).Uri;

    public static readonly Uri ServerSvcTcpBase = new UriBuilder(Uri.UriSchemeNetTcp, GetConfiguredIp(), SellezoServerSvcTcpPort, SellezoServerSvcPath).Uri;
    public static readonly Uri ServerSvcTcpUri = new UriBuilder(Uri.UriSchemeNetTcp, GetConfiguredIp(), SellezoServerSvcTcpPort, SellezoServerSvcTcpPath).Uri;
    public static readonly Uri ServerSvcPipeBase = PipeUri(ServerSvcPipePort, SellezoServerSvcPath);
    public static readonly Uri ServerSvcPipeUri = PipeUri(ServerSvcPipePort, SellezoServerSvcPipePath);

    public static readonly Uri ServerAppPipeBase = PipeUri(ServerAppPipePort, SellezoServerAppPath);
    public static readonly Uri ServerAppPipeUri = PipeUri(ServerAppPipePort, SellezoServerAppPipePath);

    public static readonly Uri ConnectionInfoService = new UriBuilder(Uri.UriSchemeNetTcp, GetConfiguredIp(), ConnectionInfoServiceTcpPort, ConnectionInfoServicePath).Uri;
    public static readonly Uri ConnectionInfoServiceClient = new UriBuilder(Uri.UriSchemeNetTcp, GetConfiguredIp(), ConnectionInfoServiceTcpPort, ConnectionInfoServiceClientPath).Uri;
    public static readonly Uri ConnectionInfoServiceAdmin = new UriBuilder(Uri.UriSchemeNetTcp, GetConfiguredIp(), ConnectionInfoServiceTcpPort, ConnectionInfoServiceAdminPath).Uri;
    /// <summary>
    /// The admin pipe base takes the plain ConnectionInfoService path, and its client address adds
    /// /pipe, matching the Base/Uri pattern of the other pipes.
    /// </summary>
    public static readonly Uri ConnectionInfoServiceAdminPipe = PipeUri(ConnectionInfoServicePipePort, ConnectionInfoServicePath);
    public static readonly Uri ConnectionInfoServiceAdminPipeClient = PipeUri(ConnectionInfoServicePipePort, ConnectionInfoServiceAdminPipePath);

    /// <summary>
    /// The REST forms reuse the ConnectionInfoService paths over HTTPS on their own port instead of
    /// the net.tcp port.
    /// </summary>
    public static readonly Uri ConnectionInfoServiceRest = new UriBuilder(Uri.UriSchemeHttps, GetConfiguredIp(), ConnectionInfoServiceHttpsPort, ConnectionInfoServicePath).Uri;
    public static readonly Uri ConnectionInfoServiceRestClient = new UriBuilder(Uri.UriSchemeHttps, GetConfiguredIp(), ConnectionInfoServiceHttpsPort, ConnectionInfoServiceClientPath).Uri;
    public static readonly Uri ConnectionInfoServiceAdminRestClient = new UriBuilder(Uri.UriSchemeHttps, GetConfiguredIp(), ConnectionInfoServiceHttpsPort, ConnectionInfoServiceAdminPath).Uri;

    public static readonly Uri TseApiUri = new UriBuilder(Uri.UriSchemeHttps, GetConfiguredIp(), TseApiHttpsPort, TseApiPath).Uri;

    public static readonly Uri LicenseServicePipeBase = PipeUri(LicenseServerPipePort, LicenseServerPath);
    public static readonly Uri LicenseServicePipeUri = PipeUri(LicenseServerPipePort, LicenseServerPipePath);

    //Authentication Service

    public static readonly Uri AuthenticationServiceTcpBase = new UriBuilder(Uri.UriSchemeNetTcp, GetConfiguredIp(), AuthenticationServiceTcpPort, AuthenticationServerPath).Uri;
    public static readonly Uri AuthenticationServiceTcpUri = new UriBuilder(Uri.UriSchemeNetTcp, GetConfiguredIp(), AuthenticationServiceTcpPort, AuthenticationServerTcpPath).Uri;
    public static readonly Uri AuthenticationServiceHttpsUri = new UriBuilder(Uri.UriSchemeHttps, GetConfiguredIp(), AuthenticationServiceHttpsPort, AuthenticationServerPath).Uri;

    public static readonly Uri AuthenticationServicePipeBase = PipeUri(AuthenticationServerPipePort, AuthenticationServerPath);
    public static readonly Uri AuthenticationServicePipeUri = PipeUri(AuthenticationServerPipePort, AuthenticationServerPipePath);

    //File Service

    public static readonly Uri FileServiceTcpBase = new UriBuilder(Uri.UriSchemeNetTcp, GetConfiguredIp(), FileServicePort, FileServerPath).Uri;
    public static readonly Uri FileServiceTcpUri = new UriBuilder(Uri.UriSchemeNetTcp, GetConfiguredIp(), FileServicePort, FileServerTcpPath).Uri;

    public static readonly Uri FileServicePipeBase = PipeUri(FileServerPipePort, FileServerPath);
    public static readonly Uri FileServicePipeUri = PipeUri(FileServerPipePort, FileServerPipePath);

    //Endpoints Service

    public static readonly Uri EndpointsServicePipeBase = PipeUri(EndpointsServicePipePort, EndpointsServicePath);
    public static readonly Uri EndpointsServicePipeUri = PipeUri(EndpointsServicePipePort, EndpointsServicePipePath);

    //Notify Service

    public static readonly Uri SignalRServerUri = new UriBuilder(Uri.UriSchemeHttps, GetConfiguredIp(), SignalRPort, string.Empty).Uri;

    /// <summary>
    /// SignalRServerUri has an empty path and so points at the server root; the hub is the signalr
    /// path on the same port.
    /// </summary>
    public static readonly Uri SignalRHubUri = new UriBuilder(Uri.UriSchemeHttps, GetConfiguredIp(), SignalRPort, "signalr").Uri;

    private static Uri PipeUri(int loopbackTcpPort, string path)
    {
      return BindingFactory.PipeOverLoopbackTcp
        ? new UriBuilder(BindingFactory.LoopbackPipeScheme, LocalhostIp, loopbackTcpPort, path).Uri
        : new UriBuilder(Uri.UriSchemeNetPipe, PipeHostName, -1, path).Uri;
    }

    /// <summary>
    /// Returns the discovery scope from the SELLEZO_Scope setting. If the setting is absent, the
    /// default scope is written into the config file, so later runs read it from there.
    /// </summary>
    public static Uri DiscoveryUri() {
      // Default scope, returned when the setting is absent or cannot be parsed.
      var discoveryUri = new Uri("http://Standard");

      var logMessage = string.Empty;

      try {
        // The lock makes the check-then-add on the shared Configuration one step for concurrent
        // callers of this method.
        lock (SellezoScopeLock) {
          var appSetting = TryGetAppSetting(StaticConfig.Configuration, SellezoScropSettingKey);
          if (appSetting != null)
          {      
            logMessage += "SYRATO.config Value = " + appSetting + "\n";
            appSetting = Environment.ExpandEnvironmentVariables(appSetting);
            logMessage += "SYRATO.config Value (Expanded) = " + appSetting + "\n";
            discoveryUri = new Uri(appSetting); 
          } else{
            // The key is stored and the file saved with Modified mode, which writes only changed
            // settings.
            StaticConfig.Configuration.AppSettings.Settings.Add(SellezoScropSettingKey, discoveryUri.ToString());
            StaticConfig.Configuration.Save(ConfigurationSaveMode.Modified);
          }
        }        
      }
      catch (Exception e) {
        Log.Error(m => m(e.Message), e);
      }

      logMessage += "ACTIVE SCOPE = " + discoveryUri;
      Log.Debug(m => m(logMessage));

      return discoveryUri;
    }

    private static readonly object SellezoScopeLock = new object();

    /// <summary>
    /// The indexer returns null for a missing key, so .Value throws and the catch turns it into
    /// null; every other failure also becomes null, so callers cannot tell a missing key from an
    /// unreadable one.
    /// </summary>
    private static string TryGetAppSetting(Configuration configuration, string node)
    {
      try
      {
        return configuration.AppSettings.Settings[node].Value;
      }
      catch (Exception)
      {
        return null;
      }
    }

    /// <summary>
    /// Returns false, with endpointUri null, when no SELLEZO_ServerAddress is configured or its
    /// value does not parse as a Uri; for other contracts the configured Uri is returned unchanged.
    /// </summary>
    public static bool TryGetServerAddress<T>(out Uri endpointUri)
    {
      endpointUri = null;

      var serverUri = TryGetAppSetting(Communication_.StaticConfig.Configuration, SellezoServerAddressSettingKey);
      if (serverUri == null)
      {
        return false;
      }

      try
      {
        endpointUri = new Uri(serverUri);

        // Only the server service contract gets its path replaced with SELLEZOServer/tcp; scheme, host
        // and port are kept.
        if (typeof(T) == typeof(IClientSvcToServerSvc))
        {
          endpointUri = new UriBuilder(endpointUri.Scheme, endpointUri.Host, endpointUri.Port, SellezoServerSvcTcpPath).Uri;
        }

        // The log shows the raw configured string, not the rewritten endpoint.
        Log.Info(m => m("Die konfigurierte Serveradresse wird verwendet.\n{0}", serverUri));

        return true;
      }
      catch (Exception ex)
      {
        Log.Error(m => m("Die konfigurierte Serveradresse ist fehlerhaft."), ex);
        return false;
      }
    }

    /// <summary>
    /// Adds the key or overwrites it, with no validation; an unparsable address is stored anyway,
    /// and TryGetServerAddress then returns false for it.
    /// </summary>
    public static void SetServerAddress(string address)
    {
      if (Communication_.StaticConfig.Configuration.AppSettings.Settings[SellezoServerAddressSettingKey] == null)
      {
        Communication_.StaticConfig.Configuration.AppSettings.Settings.Add(SellezoServerAddressSettingKey, address);
      }
      else
      {
        Communication_.StaticConfig.Configuration.AppSettings.Settings[SellezoServerAddressSettingKey].Value = address;
      }

      // The change is already in the cached Configuration object, so TryGetServerAddress sees it
      // at once; saving persists it for later runs.
      Communication_.StaticConfig.Configuration.Save(ConfigurationSaveMode.Modified);
      ConfigurationManager.RefreshSection("appSettings");
    }
  }
}
