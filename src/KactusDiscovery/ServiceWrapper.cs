using System.ServiceModel;

namespace KactusDiscovery
{
	/// <summary>
	/// Opens the net.tcp channel to the application server: host valueA, port valueB, and the
	/// service named after the contract T without its leading I.
	/// </summary>
	public class ServiceWrapper<T>
	{
		public T Channel { get; private set; }

		public ServiceWrapper(string valueA, string valueB)
		{
			string servicio = typeof(T).Name.StartsWith("I") ? typeof(T).Name.Substring(1) : typeof(T).Name;
			ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
				new EndpointAddress("net.tcp://" + valueA + ":" + valueB + "/" + servicio));
			Channel = factory.CreateChannel();
		}
	}
}
