/*
 * Contract for a link to an EFT server: it opens and closes by address, port and link ID, sends
 * MessageData under a request ID, and raises four events of one handler type.
 */
namespace DrameNo.EFTServer
{
	public delegate void EFTServerEventHandler(object sender, EFTServerEventArgs evArgs);

	public interface IEFTServerLink
	{
		event EFTServerEventHandler OnConnected;

		event EFTServerEventHandler OnDisconnected;

		event EFTServerEventHandler OnTerminated;

		event EFTServerEventHandler OnMessage;

		string IPAddress
		{
			get;
		}

		int Port
		{
			get;
		}

		string LinkID
		{
			get;
		}

		string StreamID
		{
			get; set;
		}

		bool OpenLink(string ipAddress, int port, string linkID);

		bool CloseLink(string linkID);

		bool Send(string requestID, MessageData message, string linkID);

		/// <summary>
		/// Each event has a matching Fire method; only the message one takes an argument, as a
		/// plain object.
		/// </summary>
		void FireOnConnectedEvent();

		void FireOnDisconnectedEvent();

		void FireOnTerminatedEvent();

		void FireOnMessageEvent(object message);
	}
}
