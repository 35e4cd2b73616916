using System.ServiceModel;

namespace KactusDiscovery
{
	/// <summary>
	/// Opens a session channel of contract T to the application server at net.tcp://address/service.
	/// </summary>
	public class ServiceWrapper<T>
	{
		private T channel;

		/// <summary>
		/// address is the application server's host:port, service the name the service is hosted under.
		/// </summary>
		public ServiceWrapper(string address, string service)
		{
			ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
				new EndpointAddress("net.tcp://" + address + "/" + service));
			channel = factory.CreateChannel();
			// The factory lives as long as its one channel, and is released when the channel closes or is aborted.
			((ICommunicationObject)channel).Closed += delegate { factory.Abort(); };
		}

		public T Channel
		{
			get { return channel; }
		}
	}
}
