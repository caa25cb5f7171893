using System;
using System.Linq;
using System.Management;

namespace SYRATO.SELLEZO.ClientComponents_;

/// <summary>
/// Caches the WMI caption and version for the process lifetime; the values are filled the first
/// time they are read.
/// </summary>
public static class OperatingSystem
{
    private static string _caption;
    private static string _version;

    public static string Caption
    {
        get
        {
            if (_caption == null)
            {
                Init();
            }

            return _caption;
        }
    }

    public static string Version
    {
        get
        {
            if (_version == null)
            {
                Init();
            }

            return _version;
        }
    }

    private static void Init()
    {
        using var searcher = new ManagementObjectSearcher("SELECT Caption, Version FROM Win32_OperatingSystem");

        var objects = searcher.Get().OfType<ManagementObject>().ToArray();

        _caption = objects.FirstOrDefault()?.GetPropertyValue("Caption").ToString() ?? "Unknown";
        _version = (objects.FirstOrDefault()?.GetPropertyValue("Version") ?? "0.0.0.0").ToString(); 
    }
}
