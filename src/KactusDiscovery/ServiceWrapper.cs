/*
 * Opens a typed WCF channel over net.tcp with transport security to the KWfNtareWCF endpoint.
 * Before the channel is created, it swaps each operation's serializer for SerializadorArreglos, so
 * object[] values can be sent.
 */
using System;
using System.ServiceModel;

namespace KactusDiscovery
{
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(String servidor, String puerto)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.Transport),
                new EndpointAddress("net.tcp://" + servidor + ":" + puerto + "/KWfNtareWCF"));
            SerializadorArreglos.Aplicar(factory.Endpoint.Contract);
            this.Channel = factory.CreateChannel();
        }
    }
}
