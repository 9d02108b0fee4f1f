using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Opens the session channel to the service valueB at valueA (host:port) over net.tcp.
    /// </summary>
    public class ServiceWrapper<T>
    {
        private T channel;

        public ServiceWrapper(string valueA, string valueB)
        {
            NetTcpBinding oBinding = new NetTcpBinding(SecurityMode.None);
            ChannelFactory<T> oFactory = new ChannelFactory<T>(oBinding, new EndpointAddress("net.tcp://" + valueA + "/" + valueB));
            channel = oFactory.CreateChannel();
        }

        public T Channel
        {
            get { return channel; }
        }
    }
}
