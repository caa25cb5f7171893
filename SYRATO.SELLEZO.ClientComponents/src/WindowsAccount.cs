using System;
using System.Diagnostics;
using System.Linq;
using System.Security.Cryptography;
using Common.Logging;

namespace SYRATO.SELLEZO.ClientComponents_;

/// <summary>
/// The local SELLEZO administrator account (KSRSMC) under which the install tasks run.
/// </summary>
public interface IWindowsAccount
{
    string UserName { get; }

    /// <summary>
    /// Legt das Konto an oder setzt ein neues Kennwort und gibt dieses zurück.
    /// </summary>
    string CreateOrUpdateAccount();
}

public class WindowsAccount : IWindowsAccount
{
    private readonly ILog _log = LogManager.GetLogger<WindowsAccount>();

    public string UserName => "KSRSMC";

    public string CreateOrUpdateAccount()
    {
        var password = CreatePassword();

        // "net user" answers with exit code 2 when the account already exists; then only the
        // password is set.
        if (RunNet($"user {UserName} \"{password}\" /add /y") != 0)
        {
            RunNet($"user {UserName} \"{password}\"");
        }

        // The well-known SID S-1-5-32-544 names the local administrators group in every language.
        var administrators = new System.Security.Principal.SecurityIdentifier("S-1-5-32-544");
        string groupName;
        try
        {
            groupName = administrators.Translate(typeof(System.Security.Principal.NTAccount)).Value.Split('\\').Last();
        }
        catch (Exception)
        {
            groupName = "Administratoren";
        }
        RunNet($"localgroup \"{groupName}\" {UserName} /add");

        return password;
    }

    private int RunNet(string arguments)
    {
        try
        {
            using var process = Process.Start(new ProcessStartInfo("net", arguments) { UseShellExecute = false, CreateNoWindow = true });
            process!.WaitForExit();
            return process.ExitCode;
        }
        catch (Exception ex)
        {
            // Without "net" (outside Windows) the account cannot be set up; the task is then
            // registered with the credentials anyway and the task scheduler decides.
            _log.Warn(m => m("Das Konto {0} konnte nicht eingerichtet werden.", UserName), ex);
            return -1;
        }
    }

    private static string CreatePassword()
    {
        const string chars = "ABCDEFGHJKLMNPQRSTUVWXYZabcdefghijkmnopqrstuvwxyz23456789!$%&()*+-.:;=?@";
        var bytes = new byte[24];
        using (var rng = RandomNumberGenerator.Create())
        {
            rng.GetBytes(bytes);
        }
        var password = new char[bytes.Length];
        for (var i = 0; i < bytes.Length; i++)
        {
            password[i] = chars[bytes[i] % chars.Length];
        }
        // One character of each kind keeps the password valid under the default Windows policy.
        return new string(password) + "Aa1!";
    }
}
