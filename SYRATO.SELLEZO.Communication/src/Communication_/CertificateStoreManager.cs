/*
 * Makes sure the current communication certificate is in the local machine's TrustedPublisher
 * store with a usable private key, then uses netsh to bind it as the HTTPS certificate on four
 * fixed ports. InstallCertificate opens the store and takes the thumbprint from
 * CertificateLoader.SellezoApiCertificate. It adds the machine-persisted copy when no entry
 * matches, or swaps in that copy for each match whose key is missing or unreadable. Each port is
 * cleared by RemoveCertificateFromPort before AddCertificateToPort binds it. Errors are logged as
 * warnings, not thrown, and the store is closed in every case.
 */
using System;
using System.Diagnostics;
using System.Security.Cryptography.X509Certificates;
using Common.Logging;

namespace SYRATO.SELLEZO.Communication_
{
    public static class CertificateStoreManager
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(CertificateStoreManager));

        public static void InstallCertificate()
        {
            var storeLocation = StoreLocation.LocalMachine;
            var storeName = StoreName.TrustedPublisher;

            var store = new X509Store(storeName, storeLocation);

            try
            {
                store.Open(OpenFlags.ReadWrite);
                var sellezoApiCertificateThumbprint = CertificateLoader.SellezoApiCertificate.Thumbprint;
                if (sellezoApiCertificateThumbprint == null)
                    throw new Exception("Fehler beim Laden des Communication-Zertifikats. Thumbprint ist null");
                // validOnly is false, so entries match by thumbprint alone, whatever their expiry
                // or trust chain.
                var foundCertificates = store.Certificates.Find(X509FindType.FindByThumbprint, sellezoApiCertificateThumbprint, false);

                Log.Trace($"Found {foundCertificates.Count} certs in Store");

                if (foundCertificates.Count == 0)
                {
                    // The machine-persisted copy is added because its private key outlives this
                    // process; SellezoApiCertificate serves here only to supply the thumbprint.
                    var cert = CertificateLoader.PersistedInMachineStoreSellezoApiCertificate;
                    Log.Trace(m => m("Adding Cert to {0:G} / {1:G}", storeLocation, storeName));
                    store.Add(cert);
                }
                else
                {
                    foreach (var certificate in foundCertificates)
                    {
                        try
                        {
                            // Reading PrivateKey can throw for a key that cannot be opened; that
                            // case falls into the catch and gets the same remove-and-add as a
                            // missing key.
                            if (!certificate.HasPrivateKey || certificate.PrivateKey == null)
                            {
                                Log.Trace(m => m("Repairing Cert to one with a private Key at {0:G} / {1:G}", storeLocation, storeName));
                                var newMachineStoredCertificate = CertificateLoader.PersistedInMachineStoreSellezoApiCertificate;
                                store.Remove(certificate);
                                store.Add(newMachineStoredCertificate);
                            }
                        }
                        catch (Exception e)
                        {
                            // If Remove or Add throws here, the exception leaves the loop and
                            // reaches the outer catch, so the port bindings below are skipped.
                            Log.Warn(m => m("Error during check / repair of faulty certificates. Trying to remove/readd certificate."), e);
                            var newMachineStoredCertificate = CertificateLoader.PersistedInMachineStoreSellezoApiCertificate;
                            store.Remove(certificate);
                            store.Add(newMachineStoredCertificate);
                        }
                    }
                }

                // Deleting first matters because netsh will not add an sslcert binding for an
                // ipport that already has one. A delete on an unbound port just fails and is
                // logged, and exit codes are never checked, so a failed call does not stop the
                // sequence.
                RemoveCertificateFromPort(31345);
                AddCertificateToPort(31345, sellezoApiCertificateThumbprint, storeName);
                RemoveCertificateFromPort(31346);
                AddCertificateToPort(31346, sellezoApiCertificateThumbprint, storeName);
                RemoveCertificateFromPort(31350);
                AddCertificateToPort(31350, sellezoApiCertificateThumbprint, storeName);

                RemoveCertificateFromPort(31348);
                AddCertificateToPort(31348, sellezoApiCertificateThumbprint, storeName);
            }
            catch (Exception ex)
            {
                Log.Warn(m => m("Error while installing / checking installed Certificates."), ex);
            }
            finally
            {
                store.Close();
            }
        }

        private static void AddCertificateToPort(int port, string certificateThumbprint, StoreName storeName)
        {
            var process = new Process
            {
                StartInfo =
                {
                    FileName = "netsh.exe",
                    Arguments = $"http add sslcert ipport=0.0.0.0:{port} certhash={certificateThumbprint} appid={{A15D1874-198B-4A24-A609-B578589B03E6}} certstorename={storeName:G}",
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true
                }
            };
            var errorStringBuilder = new System.Text.StringBuilder();
            var messageStringBuilder = new System.Text.StringBuilder();
            // Output and error are read asynchronously, line by line, so neither redirected pipe
            // can fill up and stall netsh; empty and whitespace-only lines are dropped.
            process.OutputDataReceived += (sender, e) =>
            {
                if (!string.IsNullOrWhiteSpace(e.Data))
                    messageStringBuilder.AppendLine(e.Data);
            };
            process.ErrorDataReceived += (sender, e) =>
            {
                if (!string.IsNullOrWhiteSpace(e.Data))
                    errorStringBuilder.AppendLine(e.Data);
            };
            Log.Trace(m => m("Calling {0} {1}", process.StartInfo.FileName, process.StartInfo.Arguments));
            process.Start();
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            // The parameterless WaitForExit also waits for both asynchronous readers to reach end
            // of stream, so both builders are complete afterwards.
            process.WaitForExit();

            var errorMessage = errorStringBuilder.ToString();
            var message = messageStringBuilder.ToString();

            var verboseMessage = "StdOut: " + message + Environment.NewLine + "StdError: " + errorMessage;

            // {2} is the newline, used three times, so the log shows the command line, then
            // "Exitcode n", then "Message:" followed by the collected StdOut and StdError text.
            Log.Info(m => m("{0} {1}{2}Exitcode {3}{2}Message: {2}{4}", process.StartInfo.FileName, process.StartInfo.Arguments, Environment.NewLine, process.ExitCode, verboseMessage));
        }

        private static void RemoveCertificateFromPort(int port)
        {
            var process = new Process
            {
                StartInfo =
                {
                    FileName = "netsh.exe",
                    Arguments = $"http delete sslcert ipport=0.0.0.0:{port}",
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true
                }
            };
            var errorStringBuilder = new System.Text.StringBuilder();
            var messageStringBuilder = new System.Text.StringBuilder();
            process.OutputDataReceived += (sender, e) =>
            {
                if (!string.IsNullOrWhiteSpace(e.Data))
                    messageStringBuilder.AppendLine(e.Data);
            };
            process.ErrorDataReceived += (sender, e) =>
            {
                if (!string.IsNullOrWhiteSpace(e.Data))
                    errorStringBuilder.AppendLine(e.Data);
            };
            Log.Trace(m => m("Calling {0} {1}", process.StartInfo.FileName, process.StartInfo.Arguments));
            process.Start();
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            process.WaitForExit();

            var errorMessage = errorStringBuilder.ToString();
            var message = messageStringBuilder.ToString();

            var verboseMessage = "StdOut: " + message + Environment.NewLine + "StdError: " + errorMessage;

            Log.Info(m => m("{0} {1}{2}Exitcode {3}{2}Message: {2}{4}", process.StartInfo.FileName, process.StartInfo.Arguments, Environment.NewLine, process.ExitCode, verboseMessage));
        }
    }
}
