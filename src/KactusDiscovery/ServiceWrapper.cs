using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Builds the WCF channel to the application server at net.tcp://{pStDireccion}/{pStServicio}.
    /// </summary>
    public class ServiceWrapper<T>
    {
        private T g_Channel;

        /// <param name="pStDireccion">The application server's address, host:port.</param>
        /// <param name="pStServicio">The service's name on that server.</param>
        public ServiceWrapper(string pStDireccion, string pStServicio)
        {
            // The contract requires sessions; net.tcp without security is sessionful.
            NetTcpBinding lBinding = new NetTcpBinding(SecurityMode.None);
            EndpointAddress lAddress = new EndpointAddress("net.tcp://" + pStDireccion + "/" + pStServicio);
            g_Channel = new ChannelFactory<T>(lBinding, lAddress).CreateChannel();
        }

        public T Channel
        {
            get { return g_Channel; }
        }
    }
}
