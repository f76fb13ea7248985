/*
 * Wraps a socket address as an IEndPoint; it is set once in the constructor and only read
 * afterwards.
 */
using System.Net;
using System.Net.Sockets;

namespace DrameNo.Messaging
{
	public class SocketEndPoint : IEndPoint
	{
		private EndPoint remoteEndPoint;

		public SocketEndPoint(EndPoint endPoint)
		{
			remoteEndPoint = endPoint;
		}

		public EndPoint RemoteEndPoint
		{
			get { return remoteEndPoint; }
		}

	}
}
