using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Opens the session channel to the service pStServicio at pStServidor (host:port) over net.tcp.
    /// </summary>
    public class ServiceWrapper<T>
    {
        private T channel;

        public ServiceWrapper(string pStServidor, string pStServicio)
        {
            NetTcpBinding oBinding = new NetTcpBinding(SecurityMode.None);
            ChannelFactory<T> oFactory = new ChannelFactory<T>(oBinding, new EndpointAddress("net.tcp://" + pStServidor + "/" + pStServicio));
            channel = oFactory.CreateChannel();
        }

        public T Channel
        {
            get { return channel; }
        }
    }
}
