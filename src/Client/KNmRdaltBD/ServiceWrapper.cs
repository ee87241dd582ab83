using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Conexion net.tcp al servidor de aplicaciones pStServidor en el puerto pStPuerto
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        /// <summary>
        /// The path is the contract type name, e.g. IKNmRdaltWCF, which is where the server
        /// listens.
        /// </summary>
        public ServiceWrapper(string pStServidor, string pStPuerto)
        {
            // SecurityMode.None: el net.tcp de Mono no cifra (acepta Transport y lo ignora)
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + pStServidor + ":" + pStPuerto + "/" + typeof(T).Name));
            Channel = factory.CreateChannel();
        }
    }
}
