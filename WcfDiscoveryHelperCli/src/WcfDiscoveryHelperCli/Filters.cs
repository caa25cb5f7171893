/*
 * Command-line verb options holding raw filter text; each is optional, and Program splits it into
 * a list, applying no filter when it is absent.
 */
using CommandLine;

namespace WcfDiscoveryHelperCli
{
    [Verb(nameof(Filters), HelpText = "Filters")]
    public class Filters
    {
        [Option('i', "interfaceFilter", Required = false)]
        public string InterfaceFilter { get; set; }

        [Option('s', "scopeFilter", Required = false)]
        public string ScopeFilter { get; set; }

        [Option('a', "ipAdressFilter", Required = false)]
        public string IpAdressFilter { get; set; }

        [Option('t', "schemeFilter", Required = false)]
        public string SchemeFilter { get; set; }
    }
}
