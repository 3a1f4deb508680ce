using System.ServiceModel;

namespace KactusDiscovery
{
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        // valueA: host name of the application server; valueB: its port.
        public ServiceWrapper(string valueA, string valueB)
        {
            var binding = new NetTcpBinding(SecurityMode.Transport);
            var address = new EndpointAddress("net.tcp://" + valueA + ":" + valueB + "/KNmNciprWCF");
            this.Channel = new ChannelFactory<T>(binding, address).CreateChannel();
        }
    }
}
