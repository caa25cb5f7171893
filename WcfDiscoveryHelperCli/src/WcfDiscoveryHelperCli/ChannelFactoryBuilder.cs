/*
 * Creates a ChannelFactory for any contract over BindingFactory's pipe binding, which is loopback
 * TCP under Mono.
 */
using System;
using System.ServiceModel;

namespace WcfDiscoveryHelperCli
{
    public class ChannelFactoryBuilder
    {
        public static ChannelFactory<TService> GetPipeFactory<TService>(Uri uri)
        {
            var binding = BindingFactory.CreateNetNamedPipeBinding();
            var endpointaddress = new EndpointAddress(uri);
            return new ChannelFactory<TService>(binding, endpointaddress);
        }
    }
}
