using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Builds the WCF channel to the application server at net.tcp://{valueA}/{valueB}.
    /// </summary>
    public class ServiceWrapper<T>
    {
        private T g_Channel;

        /// <param name="valueA">The application server's address, host:port.</param>
        /// <param name="valueB">The service's name on that server.</param>
        public ServiceWrapper(string valueA, string valueB)
        {
            // The contract requires sessions; net.tcp without security is sessionful.
            NetTcpBinding lBinding = new NetTcpBinding(SecurityMode.None);
            EndpointAddress lAddress = new EndpointAddress("net.tcp://" + valueA + "/" + valueB);
            g_Channel = new ChannelFactory<T>(lBinding, lAddress).CreateChannel();
        }

        public T Channel
        {
            get { return g_Channel; }
        }
    }
}
