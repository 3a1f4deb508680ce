using System.ServiceModel;

namespace KactusDiscovery
{
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string host, string port)
        {
            // The security mode must match the server's binding, or opening the channel fails.
            var binding = new NetTcpBinding(SecurityMode.Transport);
            var address = new EndpointAddress("net.tcp://" + host + ":" + port + "/KNmNciprWCF");
            this.Channel = new ChannelFactory<T>(binding, address).CreateChannel();
        }
    }
}
