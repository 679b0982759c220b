using System.ServiceModel;

namespace KactusDiscovery
{
	/// <summary>
	/// Opens the net.tcp channel to the application server: host servidor, port puerto, and the
	/// service named after the contract T without its leading I.
	/// </summary>
	public class ServiceWrapper<T>
	{
		public T Channel { get; private set; }

		public ServiceWrapper(string servidor, string puerto)
		{
			string servicio = typeof(T).Name.StartsWith("I") ? typeof(T).Name.Substring(1) : typeof(T).Name;
			ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
				new EndpointAddress("net.tcp://" + servidor + ":" + puerto + "/" + servicio));
			Channel = factory.CreateChannel();
		}
	}
}
