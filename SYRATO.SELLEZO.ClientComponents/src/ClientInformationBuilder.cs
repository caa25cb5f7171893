/*
 * Assembles a ClientDto snapshot of the local machine. GetClient takes the software, hardware,
 * network and security parts from the injected builders. It adds the entry assembly version, the
 * host name, the .NET Framework release from the registry, the OS caption and version, free space
 * on the system drive, recent uptime and a timestamp. Whether three bundled RegAsm executables run
 * is checked by extracting and starting each one, and that result is kept in the shared app cache.
 * Several of these lookups catch their own failures and fall back to empty or zero values.
 */
using SYRATO.SELLEZO.OperationContracts_.Client;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using SYRATO.SELLEZO.Communication_;
using LazyCache;
using Common.Logging;
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace SYRATO.SELLEZO.ClientComponents_;
public class ClientInformationBuilder : IClientInformationBuilder
{
    /// <summary>
    /// The builders supply the four sub-DTOs and handle their own failures; the network and
    /// security builders return null on failure.
    /// </summary>
    private readonly ISoftwareBuilder _softwareBuilder;
    private readonly IHardwareBuilder _hardwareBuilder;
    private readonly INetworkBuilder _networkBuilder;
    private readonly ISecurityBuilder _securityBuilder;
    /// <summary>
    /// Shared cache that holds the RegAsm check result under the key "RegAsmPossible".
    /// </summary>
    private readonly IAppCache _appCache;
    private readonly ILog _log = LogManager.GetLogger<ClientInformationBuilder>();

    /// <summary>
    /// GetTickCount64 returns milliseconds since system start as a 64-bit count, so unlike the
    /// 32-bit GetTickCount it does not wrap after about 49.7 days.
    /// </summary>
    [DllImport("kernel32")]
    static extern UInt64 GetTickCount64();

    /// <summary>
    /// Converts the tick count to a TimeSpan; for example, 345,600,000 ms is exactly four days, the
    /// boundary GetClient compares against.
    /// </summary>
    public static TimeSpan GetUpTime()
    {
        return TimeSpan.FromMilliseconds(GetTickCount64());
    }

    public ClientInformationBuilder(ISoftwareBuilder softwareBuilder, IHardwareBuilder hardwareBuilder, INetworkBuilder networkBuilder, ISecurityBuilder securityBuilder, IAppCache appCache)
    {
        _softwareBuilder = softwareBuilder;
        _hardwareBuilder = hardwareBuilder;
        _networkBuilder = networkBuilder;
        _securityBuilder = securityBuilder;
        _appCache = appCache;
    }

    public ClientDto GetClient()
    {
        // A missing SELLEZO_ServerAddress setting yields an empty string rather than null.
        var configuredSellezoServerAdress = StaticConfig.Configuration.AppSettings.Settings["SELLEZO_ServerAddress"]?.Value ?? string.Empty;
        var softwareDtos = _softwareBuilder.GetSoftware();
        var hardwareDto = _hardwareBuilder.GetHardware();
        var networkDto = _networkBuilder.GetNetwork();
        var securityDto = _securityBuilder.GetSecurity();
        var clientVersion = GetClientVersion();
        var machineName = GetHostName();
        var netFrameworkRelease = Get45PlusFromRegistry();
        // GetOrAdd runs RegAsmPossible, which starts three processes, only when the key is absent,
        // and a true result is then reused for 12 hours.
        var regAsmPossible = _appCache.GetOrAdd("RegAsmPossible", RegAsmPossible, TimeSpan.FromHours(12));
        if (!regAsmPossible) // Bei fehlgeschlagener Ausführung erneut versuchen nächste Cachezeit abzuwarten
        {
            _appCache.Remove("RegAsmPossible");
        }
        var windowsOsName = string.Empty;
        var windowsOsVersion = string.Empty;
        try
        {
            // This resolves to the static OperatingSystem class of this namespace; if it throws,
            // both values stay empty strings.
            windowsOsName = OperatingSystem.Caption; //Caption => WMI Query: Select Caption from Win32_OperatingSystem
            windowsOsVersion = OperatingSystem.Version;// Version => WMI Query: Select Version from Win32_OperatingSystem
        }
        catch (Exception ex)
        {
            _log.Trace(m => m("Fehler bei der Betriebssystem Bestimmung"), ex);
        }
        // Mono has no system directory (empty); the drive of the program stands in for it there.
        var systemDrive = new DriveInfo(Path.GetPathRoot(Environment.SystemDirectory is { Length: > 0 } systemDirectory ? systemDirectory : AppDomain.CurrentDomain.BaseDirectory)!);
        // The threshold is 1024*1024*1000 = 1,048,576,000 bytes, and a drive with exactly that
        // much free space counts as not enough.
        var driveHasEnoughFreeSpace = systemDrive.AvailableFreeSpace > 1024L*1024L*1000L;
        // True when the system has been up for less than four days: 3 days 23 hours gives true, 4
        // days 0 hours gives false.
        var machineWasRebootedRecently = GetUpTime() < TimeSpan.FromDays(4);

        return new ClientDto
        {
            MachineName = machineName,
            UserDomainName = Environment.UserDomainName,
            UserName = Environment.UserName,
            OsName = windowsOsName,
            OsVersion = windowsOsVersion,
            OsIs64BitSystem = Environment.Is64BitOperatingSystem,
            Software = softwareDtos,
            Hardware = hardwareDto,
            Network = networkDto,
            Security = securityDto,
            ConfiguredServerAddress = configuredSellezoServerAdress,
            LastRefresh = DateTime.Now,
            ClientVersion = clientVersion,
            NetFrameworkVersion = netFrameworkRelease,
            RegAsmPossible = regAsmPossible,
            DriveHasEnoughFreeSpace = driveHasEnoughFreeSpace,
            MachineWasRebootedRecently = machineWasRebootedRecently,
            TaskEventLog = new System.Collections.Generic.List<TaskEventRecordDto>(),
        };
    }

    /// <summary>
    /// Runs the three checks in sequence, and all three run even when an earlier one fails, because
    /// the results are combined only at the end. The result is true only if every process started
    /// and exited with code 0. Any exception yields false, which GetClient then drops from the
    /// cache.
    /// </summary>
    public bool RegAsmPossible()
    {
        try
        {
            var successNet2 = CheckRegAsmExeRunnable("RegAsm2.exe");
            _log.Trace(m => m("RegAsm.exe für .NET 2 ausführbar: {0}", successNet2));
            var successNet4 = CheckRegAsmExeRunnable("RegAsm4.exe");
            _log.Trace(m => m("RegAsm.exe für .NET 4 ausführbar: {0}", successNet4)); 
            var successNet45 = CheckRegAsmExeRunnable("RegAsm45.exe");
            _log.Trace(m => m("RegAsm.exe für .NET 4.5 ausführbar: {0}", successNet45));
            return successNet2 && successNet4 && successNet45;
        }
        catch (Exception ex)
        {
            _log.Error(m => m("{0} konnte nicht erfolgreich ausgeführt werden.", "RegAsmPossible"), ex);
            return false;
        }
    }

    /// <summary>
    /// Writes the named resource to a new folder of its own in the temp folder, then runs it and
    /// waits without a timeout.
    /// </summary>
    private bool CheckRegAsmExeRunnable(string filename)
    {
        var tempPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        Directory.CreateDirectory(tempPath);
        var tempFileName = Path.Combine(tempPath, filename);
        WriteResourceToFile(filename, Path.Combine(tempPath, filename));
        var proc = new Process
        {
            StartInfo = new ProcessStartInfo
            {
                FileName = tempFileName,
                UseShellExecute = false
            }
        };
        var procStartsuccess = proc.Start();
        // Blocks the caller, and so GetClient, until the child process ends; ExitCode is read only
        // after that.
        proc.WaitForExit();
        return procStartsuccess && proc.ExitCode == 0;
    }

    private void WriteResourceToFile(string resourceName, string fileName)
    {
        // The resource is looked up under the fixed prefix plus the file name. If it is absent the
        // stream is null, CopyTo is skipped and an empty file is still created.
        using (var resource = Assembly.GetEntryAssembly()!.GetManifestResourceStream("SYRATO.SELLEZO.ClientService_.Resources." + resourceName))
        {
            using (var file = new FileStream(fileName, FileMode.Create, FileAccess.Write))
            {
                resource?.CopyTo(file);
            }
        }
    }

    /// <summary>
    /// Returns an empty string instead of throwing when the DNS host name cannot be read.
    /// </summary>
    private string GetHostName()
    {
        try
        {
            // Get the local computer host name.
            return Dns.GetHostName();
        }
        catch (Exception ex)
        {
            _log.Warn(m => m("{0} konnte nicht erfolgreich ausgeführt werden.", "GetHostName"), ex);
            return string.Empty;
        }
    }

    private Version GetClientVersion()
    {
        try
        {
            return Assembly.GetEntryAssembly()!.GetName().Version!;
        }
        catch (Exception ex)
        {
            _log.Warn(m => m("{0} konnte nicht erfolgreich ausgeführt werden.", "GetClientVersion"), ex);
            // All four parts: a version without build and revision (-1) cannot be read back from
            // the JSON the client sends to the server.
            return new Version(0, 0, 0, 0);
        }
    }

    /// <summary>
    /// Reads the Release value from the 32-bit registry view of the .NET Framework 4 Full key. It
    /// returns 0 when the key or value is absent and 1 when reading or casting it throws. Opening
    /// the base key is outside the try, so its exceptions reach GetClient.
    /// </summary>
    private int Get45PlusFromRegistry()
    {
        const string subkey = @"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full\";

        using (RegistryKey ndpKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(subkey))
        {
            try
            {
                return (int?)ndpKey?.GetValue("Release") ?? 0;
            }
            catch (Exception ex)
            {
                _log.Warn(m => m("{0} konnte nicht erfolgreich ausgeführt werden.", "Get45PlusFromRegistry"), ex);
                return 1;
            }
        }
    }
}
