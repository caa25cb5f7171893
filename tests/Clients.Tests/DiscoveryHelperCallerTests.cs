using System;
using System.IO;
using System.Linq;
using SYRATO.WcfDiscoveryHelper;
using Xunit;

namespace Clients.Tests
{
    public class DiscoveryHelperCallerTests
    {
        /// <summary>
        /// A stand-in WcfDiscoveryHelperCli.exe (shell script) in its own folder: it prints one ServiceInfo per
        /// interface of --interfaceFilter as JSON, or exits 2 with a message on stderr if the filter is empty.
        /// </summary>
        private static string FakeCliFolder()
        {
            var dir = Path.Combine(Path.GetTempPath(), "wcfcli-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            var exe = Path.Combine(dir, "WcfDiscoveryHelperCli.exe");
            File.WriteAllText(exe, "#!/bin/sh\n" +
                "[ \"$1\" = Filters ] && [ \"$2\" = --interfaceFilter ] && [ -n \"$3\" ] || { echo \"Fehler: $*\" >&2; echo zeile2 >&2; exit 2; }\n" +
                "sep=''; printf '['; IFS=';'; for i in $3; do printf '%s{\"EndpointAddress\":\"net.tcp://127.0.0.1:31339/%s\",\"ContractTypeName\":\"%s\",\"Scope\":\"%s\"}' \"$sep\" \"$i\" \"$i\" \"$5\"; sep=','; done; printf ']'\n");
            System.Diagnostics.Process.Start("chmod", "+x " + exe).WaitForExit();
            return dir;
        }

        [Fact]
        public void CallHelper_StartsTheCliWithJoinedFilters_ParsesJsonOrThrowsStderr()
        {
            var dir = FakeCliFolder();
            var caller = new WcfDiscoveryHelperCaller();

            var found = caller.CallHelper(dir, new[] { "IConnectionInfoServiceClient", "IAuthentication" }, new[] { "http://Standard" }).ToList();
            Assert.Equal(new[] { "IConnectionInfoServiceClient", "IAuthentication" }, found.Select(s => s.ContractTypeName));
            Assert.Equal("net.tcp://127.0.0.1:31339/IAuthentication", found[1].EndpointAddress);
            Assert.All(found, s => Assert.Equal("http://Standard", s.Scope));

            var error = Assert.Throws<Exception>(() => caller.CallHelper(dir));
            Assert.Equal("Fehler: Filters --interfaceFilter  --scopeFilter  --ipAdressFilter  --schemeFilter zeile2", error.Message);
        }
    }
}
