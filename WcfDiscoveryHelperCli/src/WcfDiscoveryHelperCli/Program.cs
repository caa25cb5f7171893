/*
 * Discovers WCF service endpoints and prints them as a JSON array of ServiceInfo on standard
 * output. GetWcfServiceInfos stores the scope names in shared state and then calls
 * DiscoverWcfServices. That method runs the Sellezo search in the background while a five-second
 * WS-Discovery UDP probe runs, then merges both lists. The Sellezo search first asks a local
 * endpoints service over a pipe; if that yields nothing and scope names were given, it broadcasts
 * each name over UDP. Errors go to standard error and count as empty results.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.ServiceModel.Discovery;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using CommandLine;
using SYRATO.SELLEZO.OperationContracts_.Client;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;
using Newtonsoft.Json;
using UdpClient = System.Net.Sockets.UdpClient;

namespace WcfDiscoveryHelperCli
{
    public class Program
    {
        private const string PipeHostName = "localhost";
        private const string EndpointsServicePipePath = "Endpoints/pipe";
        private const int FiveSeconds = 5000;
        /// <summary>
        /// Port that receives the scope names in the UDP fallback; replies are read on the same
        /// client socket.
        /// </summary>
        private const int UdpBroadcastDiscoveryPort = 31347;
        // Under Mono the pipe runs over TCP on 127.0.0.1 (BindingFactory), on the port SYRATO.SELLEZO.Communication gives it.
        private const string LoopbackHostName = "127.0.0.1";
        private const int EndpointsServicePipePort = 31367;

        /// <summary>
        /// Captures the text after the last colon, e.g. "urn:x:IFoo" gives "IFoo"; a name without a
        /// colon is returned whole.
        /// </summary>
        /// <summary>
        /// Where the UDP discovery request goes: the limited broadcast, unless the setting
        /// UdpBroadcastDiscoveryAddress of the exe.config names another address (e.g. the loopback
        /// broadcast 127.255.255.255).
        /// </summary>
        private static readonly IPAddress UdpBroadcastDiscoveryAddress = IPAddress.Parse(ConfigurationManager.AppSettings["UdpBroadcastDiscoveryAddress"] ?? IPAddress.Broadcast.ToString());
        private static readonly Regex LastPartAfterColonRegex = new Regex(@"([^:]+)$");
        public static readonly Uri EndpointsServicePipeUri = BindingFactory.PipeOverLoopbackTcp
            ? new UriBuilder(BindingFactory.LoopbackPipeScheme, LoopbackHostName, EndpointsServicePipePort, EndpointsServicePipePath).Uri
            : new UriBuilder(Uri.UriSchemeNetPipe, PipeHostName, -1, EndpointsServicePipePath).Uri;
        /// <summary>
        /// Built on first use and then shared by every pipe call.
        /// </summary>
        public static readonly Lazy<ChannelFactory<IEndpointsClientService>> _endpointsClientServiceChannelFactory = new Lazy<ChannelFactory<IEndpointsClientService>>(() => ChannelFactoryBuilder.GetPipeFactory<IEndpointsClientService>(EndpointsServicePipeUri));
        
        public static ChannelFactory<IEndpointsClientService> EndpointsClientServiceChannelFactory => _endpointsClientServiceChannelFactory.Value;

        /// <summary>
        /// Set by GetWcfServiceInfos before discovery starts; the Sellezo search reads it to decide
        /// whether to broadcast and what to send.
        /// </summary>
        private static string[] _scopeNames;

        private static async Task<int> Main(string[] args)
        {
            // Parses the Filters verb; both branches yield an ExitCode, which becomes the process
            // exit code.
            return (int) await Parser.Default.ParseArguments<Filters>(args).MapResult(GetWcfServiceInfos, HandleErrors);
        }

        private static async Task<ExitCode> HandleErrors(IEnumerable<Error> errors)
        {
            await Task.Yield();
            // Any reported parse error gives the parse-error code; an empty error list counts as
            // success.
            return errors.Any() ? ExitCode.ErrorWhileParsingCommandLineArguments : ExitCode.NoError;
        }

        private static async Task<ExitCode> GetWcfServiceInfos(Filters filters)
        {
           
            // Interface and scope names split on space, comma or semicolon, but addresses and
            // schemes only on comma or semicolon. Blank parts are dropped, and a missing option
            // gives an empty array, which means no filter.
            string[] interfaceNames = filters.InterfaceFilter?.Split(' ', ',', ';')
                .Where(x => !string.IsNullOrWhiteSpace(x)).ToArray() ?? new string[0];

            _scopeNames = filters.ScopeFilter?.Split(' ', ',', ';')
                .Where(x => !string.IsNullOrWhiteSpace(x)).ToArray() ?? new string[0];

            string[] ipAdresses = filters.IpAdressFilter?.Split(',', ';')
                .Where(x => !string.IsNullOrWhiteSpace(x)).ToArray() ?? new string[0];

            string[] schemes = filters.SchemeFilter?.Split(',', ';')
                .Where(x => !string.IsNullOrWhiteSpace(x)).ToArray() ?? new string[0];


            try
            {
                // The filters below are chained lazily and only run when the result is serialized.
                var serviceInfos = await DiscoverWcfServices();

                if (interfaceNames.Any())
                    serviceInfos = serviceInfos.Where(x => interfaceNames.Contains(x.ContractTypeName, StringComparer.CurrentCultureIgnoreCase));

                if (_scopeNames.Any())
                    serviceInfos = serviceInfos.Where(x => _scopeNames.Contains(x.Scope, StringComparer.CurrentCulture));

                if (ipAdresses.Any())
                    serviceInfos = serviceInfos.Where(x => ipAdresses.Any(y => x.EndpointAddress.Contains(y, StringComparison.CurrentCultureIgnoreCase)));

                if (schemes.Any())
                    serviceInfos = serviceInfos.Where(x => schemes.Any(y => (new UriBuilder(x.EndpointAddress).Scheme.Equals(y, StringComparison.CurrentCultureIgnoreCase))));

                // Serializing runs the deferred filters, so an exception inside them, such as an
                // address that UriBuilder cannot parse, is still caught below.
                var EnumerableJson = JsonConvert.SerializeObject(serviceInfos);
                Console.Write(EnumerableJson);
                return ExitCode.NoError;
            }
            catch (Exception ex)
            {
                Console.Error.Write(ex.ToString());
                return ExitCode.ErrorInGetWcfServicesInfo;
            }
        }

        private static string GetContractTypeInterface(string contractTypeName)
        {
            // Blank or null names give an empty string and skip the regex.
            if (string.IsNullOrWhiteSpace(contractTypeName)) return string.Empty;
            return LastPartAfterColonRegex.Match(contractTypeName).Groups[1].ToString();
        }

        public static async Task<IEnumerable<ServiceInfo>> DiscoverWcfServices()
        {

            // Search with Sellezo
            var t = GetEndpointsFromSellezoServices().ConfigureAwait(false);

            List<ServiceInfo> serviceInfos;

            try
            {
                // Search with non Sellezo services
                var findCriteria = new FindCriteria
                {
                    Duration = TimeSpan.FromSeconds(5),
                };

                // Find blocks for the five-second Duration while it collects responses.
                using (var dc = new DiscoveryClient(new UdpDiscoveryEndpoint()))
                {
                    var findResponse = dc.Find(findCriteria);
                    // Endpoints with at most one contract and one scope give one entry each; a
                    // missing contract gives an empty name and a missing scope gives null.
                    serviceInfos = findResponse.Endpoints
                        .Where(x => x.ContractTypeNames.Count <= 1 && x.Scopes.Count <= 1)
                        .Select(x => new ServiceInfo()
                        {
                            EndpointAddress = x.Address.ToString(),
                            ContractTypeName =
                                GetContractTypeInterface(x.ContractTypeNames.FirstOrDefault()
                                    ?.ToString()),
                            Scope = x.Scopes.FirstOrDefault()?.ToString(),
                        }).ToList();

                    // An endpoint with several scopes gives one entry per scope, paired with its
                    // first contract.
                    var d1 = findResponse.Endpoints.Where(x => x.Scopes.Count > 1).SelectMany(y => y.Scopes,
                        (p, c) => new ServiceInfo
                        {
                            Scope = c.ToString(),
                            EndpointAddress = p.Address.ToString(),
                            ContractTypeName = GetContractTypeInterface(p.ContractTypeNames.FirstOrDefault()?.ToString())
                        });
                    serviceInfos.AddRange(d1);

                    // Likewise, one entry per contract, paired with the first scope. An endpoint
                    // with 2 scopes and 3 contracts matches both expansions and yields 2 + 3 = 5
                    // entries.
                    var d2 = findResponse.Endpoints.Where(x => x.ContractTypeNames.Count > 1).SelectMany(y => y.ContractTypeNames,
                        (p, c) => new ServiceInfo
                        {
                            Scope = p.Scopes.FirstOrDefault()?.ToString(),
                            EndpointAddress = p.Address.ToString(),
                            ContractTypeName = GetContractTypeInterface(c.ToString())
                        });
                    serviceInfos.AddRange(d2);
                }
            }
            catch (Exception ex)
            {
                Console.Error.Write(ex);
                // A failed probe still lets the Sellezo results through.
                serviceInfos = new List<ServiceInfo>();
            }

            var a = await t;
            serviceInfos.AddRange(a);

            return serviceInfos;
        }



        /// <summary>
        /// Task.Run keeps the pipe call and the UDP waits off the caller, so DiscoverWcfServices
        /// goes straight on to its probe.
        /// </summary>
        private static Task<IEnumerable<ServiceInfo>> GetEndpointsFromSellezoServices() =>
            Task.Run(async () =>
            {
                // Search over a pipe in the local machine
                var pipeTaskResult = await StartSellezoFallbackTaskWithTimeout(() =>
                        GetEndpointsFromSellezoClientService())
                    .ConfigureAwait(false);

                // A non-empty pipe answer is used alone; the broadcast runs only as a fallback.
                if (pipeTaskResult.Any())
                    return pipeTaskResult;

                // With no scope names there is nothing to broadcast.
                if (_scopeNames?.Any() == false)
                    return Enumerable.Empty<ServiceInfo>();

                return await StartSellezoFallbackTaskWithTimeout(() =>
                   GetEndpointsFromUdpDiscovery());
            });

        private static async Task<IEnumerable<ServiceInfo>> StartSellezoFallbackTaskWithTimeout(Func<Task<IEnumerable<ServiceInfo>>> getEndpoints)
        {
            try
            {
                // The timer starts before getEndpoints is called, so any synchronous start-up time
                // counts toward the five seconds.
                var timeOut = Task.Delay(FiveSeconds);

                var endpointsReceived = getEndpoints();

                // On timeout the pending call is left running and its result is ignored. The pipe
                // and UDP stages can therefore take about ten seconds together.
                if (await Task.WhenAny(timeOut, endpointsReceived).ConfigureAwait(false) == timeOut)
                {
                    Console.Error.Write("Timeout occured with Sellezo");
                    return Enumerable.Empty<ServiceInfo>();
                }
                return await endpointsReceived;
            }
            catch (Exception ex)
            {
                await Console.Error.WriteLineAsync(ex.ToString());
                return Enumerable.Empty<ServiceInfo>();
            }
        }


        private static async Task<IEnumerable<ServiceInfo>> GetEndpointsFromSellezoClientService()
        {
            try
            {
                // Yields first so the blocking WCF call runs after this task has been handed back,
                // which lets the timeout race against it.
                await Task.Yield();
                return EndpointsClientServiceChannelFactory
                    .CreateChannel()
                    .GetEndpoints();
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex);
                return new List<ServiceInfo>(0);
            }
        }

        /// <summary>
        /// Sends each scope name as UTF-8 to the discovery port, all in parallel. The first reply
        /// datagram for each name is read as a JSON array of ServiceInfo, and all replies are
        /// flattened into one list.
        /// </summary>
        private static async Task<IEnumerable<ServiceInfo>> GetEndpointsFromUdpDiscovery() =>
            (await Task.WhenAll(_scopeNames
                   .Select(async x =>
                   {
                       try
                       {
                           var byteBuffer = Encoding.UTF8.GetBytes(x);
                           var udpClient = new UdpClient { EnableBroadcast = true };
                           await udpClient.SendAsync(byteBuffer, byteBuffer.Length,
                               new IPEndPoint(UdpBroadcastDiscoveryAddress, UdpBroadcastDiscoveryPort));
                           var udpReceiveResult = await udpClient.ReceiveAsync();
                           var serviceInfos = JsonConvert.DeserializeObject<IEnumerable<ServiceInfo>>(Encoding.UTF8.GetString(udpReceiveResult.Buffer));
                           return serviceInfos;
                       }
                       catch (Exception ex)
                       {
                           Console.Error.Write(ex.ToString());
                           return Enumerable.Empty<ServiceInfo>();
                       }
                   }).ToList()))
               .SelectMany(x => x).ToList();
    }
}
