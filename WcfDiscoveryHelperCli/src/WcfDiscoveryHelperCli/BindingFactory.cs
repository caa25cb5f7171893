/*
 * Builds the client binding for local pipe endpoints. On .NET it is a named pipe binding without
 * security, with 120-second timeouts and an Int32.MaxValue message size limit. Under Mono the same
 * settings move onto a TCP binding stack whose transport element reports LoopbackPipeScheme, so
 * the net.tcppipe addresses built in Program resolve to this binding.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml;

namespace WcfDiscoveryHelperCli
{
    public class BindingFactory
    {
        /// <summary>
        /// Mono has no client channel for named pipes. There the local "pipe" endpoints run over TCP on
        /// 127.0.0.1 under the scheme LoopbackPipeScheme, as in SYRATO.SELLEZO.Communication's BindingFactory.
        /// </summary>
        public static readonly bool PipeOverLoopbackTcp = Type.GetType("Mono.Runtime") != null;

        /// <summary>
        /// Address scheme for the Mono loopback endpoints; a URI with this scheme only fits a
        /// binding whose transport reports the same scheme.
        /// </summary>
        public const string LoopbackPipeScheme = "net.tcppipe";

        public static Binding CreateNetNamedPipeBinding()
        {
            var timeout = TimeSpan.FromSeconds(120);
            var binding = new NetNamedPipeBinding(NetNamedPipeSecurityMode.None)
            {
                OpenTimeout = timeout,
                CloseTimeout = timeout,
                SendTimeout = timeout,
                ReceiveTimeout = timeout,
                MaxReceivedMessageSize = Int32.MaxValue
            };
            // Both branches start from the timeouts and size set above; OverLoopbackTcp copies
            // them onto the TCP stack.
            return PipeOverLoopbackTcp ? OverLoopbackTcp(binding) : binding;
        }

        /// <summary>
        /// Under Mono: a NetTcpBinding without security with the pipe binding's timeouts and size, whose
        /// transport answers to LoopbackPipeScheme.
        /// </summary>
        private static Binding OverLoopbackTcp(NetNamedPipeBinding pipeBinding)
        {
            // ReaderQuotas are raised to their maximum so XML reader limits do not reject large
            // messages that the unlimited size above allows.
            var elements = new NetTcpBinding(SecurityMode.None)
            {
                MaxReceivedMessageSize = pipeBinding.MaxReceivedMessageSize,
                ReaderQuotas = XmlDictionaryReaderQuotas.Max
            }.CreateBindingElements();
            var transport = elements.Find<TcpTransportBindingElement>();
            // Replaced at the same index so the transport stays last in the element list, where
            // WCF expects it.
            elements[elements.IndexOf(transport)] = new LoopbackPipeTransportBindingElement(transport);
            // Timeouts belong to the binding rather than its elements, so they are set on the
            // CustomBinding.
            return new CustomBinding(elements)
            {
                OpenTimeout = pipeBinding.OpenTimeout,
                CloseTimeout = pipeBinding.CloseTimeout,
                SendTimeout = pipeBinding.SendTimeout,
                ReceiveTimeout = pipeBinding.ReceiveTimeout
            };
        }

        private class LoopbackPipeTransportBindingElement : TcpTransportBindingElement
        {
            public LoopbackPipeTransportBindingElement(TcpTransportBindingElement elementToBeCloned)
                : base(elementToBeCloned)
            {
            }

            public override string Scheme => LoopbackPipeScheme;

            /// <summary>
            /// WCF clones binding elements while building channels; without this override the copy
            /// would be a plain TCP element with scheme net.tcp.
            /// </summary>
            public override BindingElement Clone() => new LoopbackPipeTransportBindingElement(this);
        }
    }
}
