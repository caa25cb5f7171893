using System;
using System.ServiceModel;

namespace WcfDiscoveryHelperCli
{
    public class BindingFactory
    {
        /// <summary>
        /// Every pipe operation gets a 120 second limit, and message size is capped only by
        /// Int32.MaxValue so large endpoint lists are accepted.
        /// </summary>
        public static NetNamedPipeBinding CreateNetNamedPipeBinding()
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
            return binding;
        }
    }
}
