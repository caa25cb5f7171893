// Stand-in for System.ServiceModel.Discovery (.NET Framework): the wire part. WS-Discovery 1.1 Probe,
// ProbeMatches, Hello and Bye as SOAP 1.2 envelopes in UDP datagrams to the multicast group of the endpoint
// (239.255.255.250:3702). Datagrams always leave through the loopback interface, so discovery stays on
// this machine; matches go back by unicast to the prober.
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Linq;

namespace System.ServiceModel.Discovery
{
    internal static class WsDiscoveryUdp
    {
        public const string DiscoveryNamespace = "http://docs.oasis-open.org/ws-dd/ns/discovery/2009/01";
        public const string DiscoveryUrn = "urn:docs-oasis-open-org:ws-dd:ns:discovery:2009:01";
        public const string HelloAction = DiscoveryNamespace + "/Hello";
        public const string ByeAction = DiscoveryNamespace + "/Bye";
        private const string ProbeAction = DiscoveryNamespace + "/Probe";
        private const string ProbeMatchesAction = DiscoveryNamespace + "/ProbeMatches";

        public static readonly Uri DefaultMulticastAddress = new Uri("soap.udp://239.255.255.250:3702");

        private static readonly XNamespace S = "http://www.w3.org/2003/05/soap-envelope";
        private static readonly XNamespace A = "http://www.w3.org/2005/08/addressing";
        private static readonly XNamespace D = DiscoveryNamespace;

        public static FindResponse Probe(Uri multicastAddress, FindCriteria criteria)
        {
            var response = new FindResponse();
            var messageId = "urn:uuid:" + Guid.NewGuid();
            var probe = new XElement(D + "Probe");
            if (criteria.ContractTypeNames.Count > 0)
                probe.Add(QNameList(D + "Types", criteria.ContractTypeNames));
            if (criteria.Scopes.Count > 0)
                probe.Add(new XElement(D + "Scopes", string.Join(" ", criteria.Scopes.Select(x => x.AbsoluteUri))));

            using (var socket = NewSocket())
            {
                socket.Bind(new IPEndPoint(IPAddress.Any, 0));
                Send(socket, multicastAddress, Envelope(ProbeAction, messageId, null, probe));

                var deadline = DateTime.UtcNow + criteria.Duration;
                var buffer = new byte[65536];
                while (response.Endpoints.Count < criteria.MaxResults)
                {
                    var remaining = deadline - DateTime.UtcNow;
                    if (remaining <= TimeSpan.Zero || !socket.Poll((int)Math.Min(remaining.TotalMilliseconds * 1000, int.MaxValue), SelectMode.SelectRead))
                        break;
                    EndPoint from = new IPEndPoint(IPAddress.Any, 0);
                    var length = socket.ReceiveFrom(buffer, ref from);
                    var envelope = Parse(buffer, length);
                    if (envelope?.Header.Element(A + "RelatesTo")?.Value != messageId)
                        continue;
                    foreach (var match in envelope.Body.Descendants(D + "ProbeMatch"))
                    {
                        var metadata = ReadMetadata(match);
                        if (criteria.IsMatch(metadata) && response.Endpoints.Count < criteria.MaxResults)
                            response.Endpoints.Add(metadata);
                    }
                }
            }

            return response;
        }

        public static void Announce(Uri multicastAddress, string action, IEnumerable<EndpointDiscoveryMetadata> endpoints)
        {
            using (var socket = NewSocket())
            {
                foreach (var endpoint in endpoints)
                {
                    var name = action == HelloAction ? "Hello" : "Bye";
                    Send(socket, multicastAddress, Envelope(action, "urn:uuid:" + Guid.NewGuid(), null, WriteMetadata(D + name, endpoint)));
                }
            }
        }

        /// <summary>
        /// Answers the probes that reach the multicast group with the host's endpoints that match them.
        /// </summary>
        public sealed class Responder : IDisposable
        {
            private readonly Socket _socket = NewSocket();
            private readonly IReadOnlyList<EndpointDiscoveryMetadata> _endpoints;

            public Responder(Uri multicastAddress, IReadOnlyList<EndpointDiscoveryMetadata> endpoints)
            {
                _endpoints = endpoints;
                _socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                _socket.Bind(new IPEndPoint(IPAddress.Any, multicastAddress.Port));
                _socket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.AddMembership, new MulticastOption(IPAddress.Parse(multicastAddress.Host), IPAddress.Loopback));
                new Thread(Listen) { IsBackground = true, Name = "WS-Discovery responder" }.Start();
            }

            private void Listen()
            {
                var buffer = new byte[65536];
                while (true)
                {
                    EndPoint from = new IPEndPoint(IPAddress.Any, 0);
                    int length;
                    try
                    {
                        length = _socket.ReceiveFrom(buffer, ref from);
                    }
                    catch (Exception)
                    {
                        return; // closed
                    }

                    var envelope = Parse(buffer, length);
                    var probe = envelope?.Body.Element(D + "Probe");
                    if (probe == null || envelope.Header.Element(A + "Action")?.Value != ProbeAction)
                        continue;
                    var criteria = new FindCriteria();
                    foreach (var name in ReadQNames(probe.Element(D + "Types")))
                        criteria.ContractTypeNames.Add(name);
                    foreach (var scope in ReadUris(probe.Element(D + "Scopes")))
                        criteria.Scopes.Add(scope);
                    var matches = _endpoints.Where(criteria.IsMatch).Select(x => WriteMetadata(D + "ProbeMatch", x)).ToList();
                    if (matches.Count == 0)
                        continue;
                    var reply = Envelope(ProbeMatchesAction, "urn:uuid:" + Guid.NewGuid(), envelope.Header.Element(A + "MessageID")?.Value, new XElement(D + "ProbeMatches", matches));
                    try
                    {
                        _socket.SendTo(reply, from);
                    }
                    catch (SocketException)
                    {
                        // the prober is gone
                    }
                }
            }

            public void Dispose() => _socket.Close();
        }

        private static Socket NewSocket()
        {
            var socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp) { ExclusiveAddressUse = false };
            socket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastInterface, IPAddress.Loopback.GetAddressBytes());
            socket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastLoopback, true);
            socket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastTimeToLive, 1);
            return socket;
        }

        private static void Send(Socket socket, Uri multicastAddress, byte[] datagram)
        {
            socket.SendTo(datagram, new IPEndPoint(IPAddress.Parse(multicastAddress.Host), multicastAddress.Port));
        }

        private static byte[] Envelope(string action, string messageId, string relatesTo, XElement body)
        {
            var header = new XElement(S + "Header",
                new XElement(A + "Action", action),
                new XElement(A + "MessageID", messageId),
                new XElement(A + "To", relatesTo == null ? DiscoveryUrn : A.NamespaceName + "/anonymous"));
            if (relatesTo != null)
                header.Add(new XElement(A + "RelatesTo", relatesTo));
            var envelope = new XElement(S + "Envelope",
                new XAttribute(XNamespace.Xmlns + "s", S), new XAttribute(XNamespace.Xmlns + "a", A), new XAttribute(XNamespace.Xmlns + "d", D),
                header, new XElement(S + "Body", body));
            return Encoding.UTF8.GetBytes(envelope.ToString(SaveOptions.DisableFormatting));
        }

        private sealed class ParsedEnvelope
        {
            public XElement Header;
            public XElement Body;
        }

        private static ParsedEnvelope Parse(byte[] buffer, int length)
        {
            try
            {
                var envelope = XElement.Parse(Encoding.UTF8.GetString(buffer, 0, length));
                var header = envelope.Element(S + "Header");
                var body = envelope.Element(S + "Body");
                return header == null || body == null ? null : new ParsedEnvelope { Header = header, Body = body };
            }
            catch (XmlException)
            {
                return null; // not a SOAP datagram
            }
        }

        private static XElement WriteMetadata(XName name, EndpointDiscoveryMetadata endpoint)
        {
            var element = new XElement(name, new XElement(A + "EndpointReference", new XElement(A + "Address", endpoint.Address.Uri.AbsoluteUri)));
            if (endpoint.ContractTypeNames.Count > 0)
                element.Add(QNameList(D + "Types", endpoint.ContractTypeNames));
            if (endpoint.Scopes.Count > 0)
                element.Add(new XElement(D + "Scopes", string.Join(" ", endpoint.Scopes.Select(x => x.AbsoluteUri))));
            element.Add(new XElement(D + "XAddrs", string.Join(" ", endpoint.ListenUris.Select(x => x.AbsoluteUri))));
            element.Add(new XElement(D + "MetadataVersion", 1));
            return element;
        }

        private static EndpointDiscoveryMetadata ReadMetadata(XElement element)
        {
            var metadata = new EndpointDiscoveryMetadata
            {
                Address = new EndpointAddress(element.Element(A + "EndpointReference")?.Element(A + "Address")?.Value.Trim())
            };
            foreach (var name in ReadQNames(element.Element(D + "Types")))
                metadata.ContractTypeNames.Add(name);
            foreach (var scope in ReadUris(element.Element(D + "Scopes")))
                metadata.Scopes.Add(scope);
            foreach (var uri in ReadUris(element.Element(D + "XAddrs")))
                metadata.ListenUris.Add(uri);
            return metadata;
        }

        private static XElement QNameList(XName name, IEnumerable<XmlQualifiedName> names)
        {
            var element = new XElement(name);
            var tokens = names.Select((x, i) =>
            {
                element.Add(new XAttribute(XNamespace.Xmlns + ("t" + i), x.Namespace));
                return "t" + i + ":" + x.Name;
            }).ToList();
            element.Value = string.Join(" ", tokens);
            return element;
        }

        private static IEnumerable<XmlQualifiedName> ReadQNames(XElement element)
        {
            if (element == null)
                yield break;
            foreach (var token in element.Value.Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var colon = token.IndexOf(':');
                var ns = colon < 0 ? element.GetDefaultNamespace() : element.GetNamespaceOfPrefix(token.Substring(0, colon));
                yield return new XmlQualifiedName(token.Substring(colon + 1), ns?.NamespaceName ?? string.Empty);
            }
        }

        private static IEnumerable<Uri> ReadUris(XElement element)
        {
            return element == null
                ? Enumerable.Empty<Uri>()
                : element.Value.Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).Select(x => new Uri(x));
        }
    }
}
