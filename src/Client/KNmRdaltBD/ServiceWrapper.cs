using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Conexion net.tcp al servidor de aplicaciones: valueA es el host, valueB el puerto
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string valueA, string valueB)
        {
            // SecurityMode.None: el net.tcp de Mono no cifra (acepta Transport y lo ignora)
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + valueA + ":" + valueB + "/" + typeof(T).Name));
            Channel = factory.CreateChannel();
        }
    }
}
