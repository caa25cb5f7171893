using System;
using System.Net.Security;
using System.ServiceModel;

namespace SYRATO.SELLEZO.Communication_
{
    public static class BindingFactory
    {
        public static NetTcpBinding CreateSecureNetTcpBinding()
        {
            var timeout = TimeSpan.FromSeconds(15);
            return new NetTcpBinding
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
            return binding;
        }

        public static NetNamedPipeBinding CreateNetNamedPipeBinding()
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

        public static NetNamedPipeBinding CreateNetNamedPipeStreamingBinding()
        {
            var binding = CreateNetNamedPipeBinding();
            binding.TransferMode = TransferMode.Streamed;
            binding.SendTimeout = TimeSpan.MaxValue;
            binding.ReceiveTimeout = TimeSpan.MaxValue;
            return binding;
        }
    }
}
