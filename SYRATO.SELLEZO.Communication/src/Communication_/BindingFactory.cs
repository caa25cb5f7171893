using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Security;
using System.Reflection;
using System.Runtime.Serialization.Json;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Web;
using System.Xml;

namespace SYRATO.SELLEZO.Communication_
{
    public static class BindingFactory
    {
        public static NetTcpBinding CreateSecureNetTcpBinding()
        {
            var timeout = TimeSpan.FromSeconds(15);
            return new NoTransactionFlowNetTcpBinding
            {
                OpenTimeout = timeout,
                CloseTimeout = timeout,
                SendTimeout = timeout,
                ReceiveTimeout = timeout,
                MaxReceivedMessageSize = int.MaxValue,
                Security =
                {
                    Mode = SecurityMode.Transport,
                    Transport =
                    {
                        ClientCredentialType = TcpClientCredentialType.Certificate,
                        ProtectionLevel = ProtectionLevel.EncryptAndSign
                    },
                }
            };
        }

        public static NetTcpBinding CreateSecureNetTcpStreamingBinding()
        {
            var binding = CreateSecureNetTcpBinding();
            binding.TransferMode = TransferMode.Streamed;
            binding.SendTimeout = TimeSpan.MaxValue;
            binding.ReceiveTimeout = TimeSpan.MaxValue;
            // Mono reads a streamed message whole, so the default reader quotas would refuse a file.
            binding.ReaderQuotas = XmlDictionaryReaderQuotas.Max;
            return binding;
        }

        /// <summary>
        /// Mono has no client channel for named pipes. There the local "pipe" endpoints run over TCP on
        /// 127.0.0.1 instead, under the scheme LoopbackPipeScheme (ServiceAddresses gives each pipe base
        /// address its own port), so a host can keep a pipe base address beside its net.tcp one.
        /// </summary>
        public static readonly bool PipeOverLoopbackTcp = Type.GetType("Mono.Runtime") != null;

        public const string LoopbackPipeScheme = "net.tcppipe";

        public static Binding CreateNetNamedPipeBinding() => ForThisRuntime(NewNetNamedPipeBinding());

        private static NetNamedPipeBinding NewNetNamedPipeBinding()
        {
            var timeout = TimeSpan.FromMinutes(15);
            var binding = new NetNamedPipeBinding(NetNamedPipeSecurityMode.None)
            {
                OpenTimeout = timeout,
                CloseTimeout = timeout,
                SendTimeout = timeout,
                ReceiveTimeout = timeout,
                MaxReceivedMessageSize = int.MaxValue
            };
            return binding;
        }

        public static Binding CreateNetNamedPipeStreamingBinding()
        {
            var binding = NewNetNamedPipeBinding();
            binding.TransferMode = TransferMode.Streamed;
            binding.SendTimeout = TimeSpan.MaxValue;
            binding.ReceiveTimeout = TimeSpan.MaxValue;
            return ForThisRuntime(binding);
        }

        /// <summary>
        /// Under Mono: a NetTcpBinding without security with the pipe binding's timeouts, size and transfer
        /// mode, whose transport answers to LoopbackPipeScheme.
        /// </summary>
        private static Binding ForThisRuntime(NetNamedPipeBinding pipeBinding)
        {
            if (!PipeOverLoopbackTcp)
                return pipeBinding;

            var elements = new NetTcpBinding(SecurityMode.None)
            {
                MaxReceivedMessageSize = pipeBinding.MaxReceivedMessageSize,
                TransferMode = pipeBinding.TransferMode,
                ReaderQuotas = XmlDictionaryReaderQuotas.Max
            }.CreateBindingElements();
            elements.Remove(elements.Find<TransactionFlowBindingElement>());
            var transport = elements.Find<TcpTransportBindingElement>();
            elements[elements.IndexOf(transport)] = new LoopbackPipeTransportBindingElement(transport);
            return new CustomBinding(elements)
            {
                OpenTimeout = pipeBinding.OpenTimeout,
                CloseTimeout = pipeBinding.CloseTimeout,
                SendTimeout = pipeBinding.SendTimeout,
                ReceiveTimeout = pipeBinding.ReceiveTimeout
            };
        }

        /// <summary>
        /// Under Mono a TransactionFlowBindingElement leaves an open ambient transaction on the thread that opens a host or
        /// a channel, and every later SQL connection of that thread enlists in it; SELLEZO flows no transactions, so the
        /// element is left out there.
        /// </summary>
        private class NoTransactionFlowNetTcpBinding : NetTcpBinding
        {
            public override BindingElementCollection CreateBindingElements()
            {
                var elements = base.CreateBindingElements();
                if (PipeOverLoopbackTcp)
                {
                    elements.Remove(elements.Find<TransactionFlowBindingElement>());
                    var transport = elements.Find<TcpTransportBindingElement>();
                    elements[elements.IndexOf(transport)] = new MonoTcpTransportBindingElement(transport);
                }
                return elements;
            }
        }

        /// <summary>
        /// Under Mono the help pages of a host's http(s) base addresses run on the metadata exchange bindings, which carry
        /// such a TransactionFlowBindingElement too; there they get those bindings without it.
        /// </summary>
        public static void LeaveOutHelpPageTransactionFlow(ServiceHost host)
        {
            if (!PipeOverLoopbackTcp)
                return;
            var debug = host.Description.Behaviors.Find<ServiceDebugBehavior>();
            if (debug == null)
                host.Description.Behaviors.Add(debug = new ServiceDebugBehavior());
            debug.HttpHelpPageBinding = WithoutTransactionFlow(MetadataExchangeBindings.CreateMexHttpBinding());
            debug.HttpsHelpPageBinding = WithoutTransactionFlow(MetadataExchangeBindings.CreateMexHttpsBinding());
        }

        private static Binding WithoutTransactionFlow(Binding binding)
        {
            var customBinding = new CustomBinding(binding);
            customBinding.Elements.Remove<TransactionFlowBindingElement>();
            return customBinding;
        }

        /// <summary>
        /// Mono's webHttp dispatcher reads a wrapped request body as one parameter and fails at the next one ("'Element' is an
        /// invalid XmlNodeType"), so the operation is never called. Under Mono the operations with a wrapped request read a
        /// JSON body into their parameters by name.
        /// </summary>
        public class WrappedJsonWebHttpBehavior : WebHttpBehavior
        {
            protected override IDispatchMessageFormatter GetRequestDispatchFormatter(OperationDescription operation,
                ServiceEndpoint endpoint)
            {
                var formatter = base.GetRequestDispatchFormatter(operation, endpoint);
                var bodyStyle = operation.Behaviors.Find<WebInvokeAttribute>()?.BodyStyle;
                var wrapped = bodyStyle == WebMessageBodyStyle.Wrapped || bodyStyle == WebMessageBodyStyle.WrappedRequest;
                return PipeOverLoopbackTcp && wrapped
                    ? new WrappedJsonRequestFormatter(operation.Messages[0].Body.Parts, formatter)
                    : formatter;
            }
        }

        private class WrappedJsonRequestFormatter : IDispatchMessageFormatter
        {
            private readonly MessagePartDescriptionCollection _parts;
            private readonly IDispatchMessageFormatter _formatter;

            public WrappedJsonRequestFormatter(MessagePartDescriptionCollection parts, IDispatchMessageFormatter formatter)
            {
                _parts = parts;
                _formatter = formatter;
            }

            public void DeserializeRequest(Message message, object[] parameters)
            {
                var bodyFormat = message.Properties[WebBodyFormatMessageProperty.Name] as WebBodyFormatMessageProperty;
                if (bodyFormat?.Format != WebContentFormat.Json)
                {
                    _formatter.DeserializeRequest(message, parameters);
                    return;
                }
                var reader = message.GetReaderAtBodyContents();
                reader.ReadStartElement("root");
                while (reader.IsStartElement())
                {
                    var part = _parts.FirstOrDefault(x => x.Name == reader.LocalName);
                    if (part == null)
                        reader.Skip();
                    else
                        parameters[part.Index] = new DataContractJsonSerializer(part.Type, part.Name).ReadObject(reader);
                }
            }

            public Message SerializeReply(MessageVersion messageVersion, object[] parameters, object result) =>
                _formatter.SerializeReply(messageVersion, parameters, result);
        }

        private class LoopbackPipeTransportBindingElement : MonoTcpTransportBindingElement
        {
            public LoopbackPipeTransportBindingElement(TcpTransportBindingElement elementToBeCloned)
                : base(elementToBeCloned)
            {
            }

            public override string Scheme => LoopbackPipeScheme;

            public override BindingElement Clone() => new LoopbackPipeTransportBindingElement(this);
        }

        /// <summary>
        /// Mono's TCP channel listener keeps the channels it accepted in a list and compares each connection it accepts
        /// next with their sockets; a channel closing meanwhile (its socket disposed, still in the list) makes that throw,
        /// and the new connection is dropped unread: its call hangs or is reset. Its listeners get a list that keeps nothing.
        /// </summary>
        private class MonoTcpTransportBindingElement : TcpTransportBindingElement
        {
            public MonoTcpTransportBindingElement(TcpTransportBindingElement elementToBeCloned)
                : base(elementToBeCloned)
            {
            }

            public override BindingElement Clone() => new MonoTcpTransportBindingElement(this);

            public override IChannelListener<TChannel> BuildChannelListener<TChannel>(BindingContext context)
            {
                var listener = base.BuildChannelListener<TChannel>(context);
                listener.GetType().GetField("accepted_channels", BindingFlags.Instance | BindingFlags.NonPublic)
                    ?.SetValue(listener, new KeepNothing<TChannel>());
                return listener;
            }
        }

        private class KeepNothing<T> : SynchronizedCollection<T>
        {
            protected override void InsertItem(int index, T item)
            {
            }
        }
    }
}
