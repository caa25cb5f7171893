/*
 * Runs WcfDiscoveryHelperCli.exe from a given folder. Four filter lists are each joined with
 * semicolons and passed as quoted arguments. Standard output and standard error are gathered by
 * event handlers into two per-instance buffers. Once the process exits, the call throws with the
 * error text if the exit code is nonzero, and otherwise deserializes the output as JSON into
 * ServiceInfo objects. Calls on one instance run one at a time because the buffers are shared.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace SYRATO.WcfDiscoveryHelper
{
    /// <summary>
    /// Helper class to Call WcfDiscoveryHelperCli
    /// </summary>
    public class WcfDiscoveryHelperCaller
    {
        /// <summary>
        /// Guards appends to the two buffers, because output and error events are raised on pool
        /// threads and may run at the same time.
        /// </summary>
        private readonly object _locker = new object();
        /// <summary>
        /// Held for a whole CallHelper run, so a second call on the same instance cannot reset or
        /// mix into the buffers of one in progress.
        /// </summary>
        private readonly object _processCallLock = new object();

        /// <summary>
        /// Filled line by line during a run, with no separator between lines, so the text arrives
        /// as one joined string.
        /// </summary>
        private string _errorBuffer;
        private string _successBuffer;

        /// <summary>
        /// Call WcfDiscoveryHelperCli with filters
        /// </summary>
        /// <param name="path">Path to WcfDiscoveryHelperCli.exe</param>
        /// <param name="interfaceFilter">List of Interfaces to look for. [Default]: [] look for all interfaces</param>
        /// <param name="scopeFilter">List of scope URIs to look for</param>
        /// <param name="ipAdressFilter">List of IP Adresses to look at for scopes</param>
        /// <param name="schemeFilter">List of schemes to look for scopes ('net.tcp', 'http', 'https', 'soap.udp', ...)</param>
        /// <returns>List of found Services</returns>
        public IEnumerable<ServiceInfo> CallHelper(string path, IReadOnlyList<string> interfaceFilter = null, IReadOnlyList<string> scopeFilter = null, IReadOnlyList<string> ipAdressFilter = null, IReadOnlyList<string> schemeFilter = null)
        {
            // An empty path makes Path.Combine yield just the executable name, and each missing
            // filter becomes an empty list that later yields an empty quoted argument.
            if (path == null) path = string.Empty;
            if (interfaceFilter == null) interfaceFilter = new string[] { };
            if (scopeFilter == null) scopeFilter = new string[] { };
            if (ipAdressFilter == null) ipAdressFilter = new string[] { };
            if (schemeFilter == null) schemeFilter = new string[] { };

            lock (_processCallLock)
            {
                // Cleared per call, since the buffers outlive each run on this instance.
                _successBuffer = string.Empty;
                _errorBuffer = string.Empty;

                // For example, ["IFoo", "IBar"] becomes IFoo;IBar, and an empty list becomes an
                // empty string.
                string interfaceFilters = string.Join(";", interfaceFilter);
                string scopesFilter = string.Join(";", scopeFilter);
                string ipAdressesFilter = string.Join(";", ipAdressFilter);
                string schemesFilter = string.Join(";", schemeFilter);

                string waitAppPath = Path.Combine(path, "WcfDiscoveryHelperCli.exe");

                // Every option is always passed after the leading Filters word, even when its
                // value is empty.
                var proc = new Process
                {
                    StartInfo =
                    {
                        FileName = waitAppPath,
                        Arguments = "Filters" +
                                    " --interfaceFilter " +
                                    QuoteArgument(interfaceFilters) +
                                    " --scopeFilter " +
                                    QuoteArgument(scopesFilter) +
                                    " --ipAdressFilter " +
                                    QuoteArgument(ipAdressesFilter) +
                                    " --schemeFilter " +
                                    QuoteArgument(schemesFilter),
                        UseShellExecute = false,
                        RedirectStandardOutput = true,
                        RedirectStandardError = true
                    }
                };

                proc.OutputDataReceived += OutputDataHandler;
                proc.ErrorDataReceived += OutputErrorHandler;

                proc.Start();
                // Both streams are read asynchronously, so a full error pipe cannot stall the
                // child while output is being drained.
                proc.BeginOutputReadLine();
                proc.BeginErrorReadLine();

                // The parameterless wait also waits for the redirected streams to end, so both
                // buffers are complete when they are read below.
                proc.WaitForExit();

                // The exception message is the collected standard error text, which may be empty.
                if (proc.ExitCode != 0)
                {
                    throw new System.Exception(_errorBuffer);
                }

                // Returned inside the lock, so the buffer is read before another call can reset
                // it.
                return JsonConvert.DeserializeObject<IEnumerable<ServiceInfo>>(_successBuffer);
            }
        }

        /// <summary>
        /// Wraps a value in double quotes so that Windows command-line parsing hands it to the
        /// child as one argument, where backslashes matter only before a quote. For example, a\"b
        /// becomes "a\\\"b", C:\dir\ becomes "C:\dir\\", and an empty value becomes "".
        /// </summary>
        private static string QuoteArgument(string value)
        {
            var builder = new StringBuilder("\"");
            int backslashes = 0;
            foreach (char ch in value)
            {
                // Backslashes are only counted here, because how many to emit depends on the next
                // character.
                if (ch == '\\')
                {
                    backslashes++;
                    continue;
                }
                if (ch == '"')
                {
                    // Before a quote, each pending backslash is doubled and one more escapes the
                    // quote itself, so one backslash followed by a quote gives three backslashes.
                    builder.Append('\\', backslashes * 2 + 1);
                }
                else
                {
                    // Not followed by a quote, backslashes are literal and are emitted unchanged.
                    builder.Append('\\', backslashes);
                }
                backslashes = 0;
                builder.Append(ch);
            }
            // Trailing backslashes are doubled so that they do not escape the closing quote.
            builder.Append('\\', backslashes * 2);
            builder.Append('"');
            return builder.ToString();
        }

        private void OutputErrorHandler(object sender, DataReceivedEventArgs e)
        {
            lock (_locker)
            {
                // The last event of a stream carries null Data, which += appends as nothing.
                _errorBuffer += e.Data;
            }
        }

        private void OutputDataHandler(object sender, DataReceivedEventArgs e)
        {
            lock (_locker)
            {
                // This text is the JSON that CallHelper deserializes once the process has exited.
                _successBuffer += e.Data;
            }
        }
    }
}
