/*
 * Wraps a SocketClient for one address and port and turns its callbacks into OnConnected,
 * OnMessage and OnTerminated events tagged with the link ID. The Blocking flag picks the mode.
 * When it is false, incoming data is read into a new Response stream and raised as a message. When
 * it is true, those events are suppressed and SendMessage waits for and reads the reply itself.
 * Connected needs both a live socket and the flag set through the Connected setter, so a caller
 * must set Connected to true before SendMessage sends anything.
 */
using System;
using DrameNo.Sockets;
using System.Net.Sockets;

namespace DrameNo
{
	public class IPLink
	{
		#region Events
		/// <summary>
		/// Delegate for communcation events
		/// </summary>
		public delegate void IPLinkEventHandler(object sender, IPLinkEventArgs e);
		public event IPLinkEventHandler OnMessage;
		public event IPLinkEventHandler OnTerminated;
		public event IPLinkEventHandler OnConnected;
		#endregion

		private string					ipAddress;
		private int						port;
		private SocketClient			client;
        private string                  id;
        private System.IO.MemoryStream  response;
        private bool                    blocking;
        private int                     responseTimeout;
        private string                  from;
        private string                  remoteID;
        private Type                     monitorMessageType;
        /// <summary>
        /// Changed only through the Connected setter and cleared by the full constructor, so it
        /// acts as a caller-controlled gate on sending.
        /// </summary>
        private bool                    connected;

		public IPLink()
		{
			client = new SocketClient();
			client.OnConnect += new SocketClient.SocketClientEventHandler(client_OnConnect);
			client.OnDataWaiting += new SocketClient.SocketClientEventHandler(client_OnDataWaiting);
			client.OnDisconnect += new SocketClient.SocketClientEventHandler(client_OnDisconnect);
			client.OnTerminated += new SocketClient.SocketClientEventHandler(client_OnTerminated);
			client.OnSocketFail += new SocketClient.SocketClientEventHandler(client_OnSocketFail);
			client.OnNotConnected += new SocketClient.SocketClientEventHandler(client_OnNotConnected);
			client.OnReceiveData += new SocketClient.SocketClientEventHandler(client_OnReceiveData);
			client.OnSendData += new SocketClient.SocketClientEventHandler(client_OnSendData);
			client.KeepConnected = true;
		}

		#region Event Handlers

		private void client_OnSendData(object sender, SocketClientEventArgs e)
		{
		}

		/// <summary>
		/// FireOnMessageEvent reads Response. That stream is null until client_OnDataWaiting or a
		/// blocking SendMessage has assigned it.
		/// </summary>
		private void client_OnReceiveData(object sender, SocketClientEventArgs e)
		{
			if (!blocking)
			{
				FireOnMessageEvent();
			}

		}

		private void client_OnNotConnected(object sender, SocketClientEventArgs e)
		{
		}

		private void client_OnSocketFail(object sender, SocketClientEventArgs e)
		{
		}

		private void client_OnTerminated(object sender, SocketClientEventArgs e)
		{
			if (!blocking)
			{
                FireOnTerminatedEvent();
			}
		}

		private void client_OnDisconnect(object sender, SocketClientEventArgs e)
		{
		}

		private void client_OnDataWaiting(object sender, SocketClientEventArgs e)
		{
			if (!blocking)
			{
                // A fresh stream for each arrival keeps each message separate instead of appending
                // it to earlier data.
                response = new System.IO.MemoryStream();
				client.Receive(response);
			}
		}

		private void client_OnConnect(object sender, SocketClientEventArgs e)
		{
			if (!blocking)
			{
                FireOnConnectedEvent();
			}
		}

		#endregion
		/// <summary>
		/// Chaining to this() creates the socket client and wires its handlers before the fields
		/// are filled.
		/// </summary>
		public IPLink(string anID, string anIPAddress, int aPort, string aFrom, string aRemoteID, System.Type theMonitorMessageType) : this()
		{
			id                  = anID;
			ipAddress           = anIPAddress;
			port                = aPort;
            from                = aFrom;
            remoteID            = aRemoteID;
            monitorMessageType  = theMonitorMessageType;
            connected           = false;
 		}

		#region App Methods
		public bool Connect()
		{
			return client.Connect(ipAddress, port, true);
		}
		public void Disconnect()
		{
			client.Disconnect();
		}

		/// <summary>
		/// Returns false without sending when Connected is false. In blocking mode each step runs
		/// only if the one before it succeeded: send, then wait, then read the reply into a new
		/// Response. In non-blocking mode the result reflects only the send, and the reply arrives
		/// later through OnMessage.
		/// </summary>
		public bool SendMessage(string message)
		{
			bool result = Connected;
			if (result)
			{
				result = client.Send(message);
			}

			if (blocking)
			{
				if (result)
				{
					// The wait uses a fixed 10000 passed straight to WaitForData.
					result = client.WaitForData(10000);
				}

				if (result)
				{
                    response = new System.IO.MemoryStream();
					result = client.Receive(response);
				}
			}
			return result;
		}


		/// <summary>
		/// Fire the message events
		/// </summary>
		private void FireOnMessageEvent()
		{
			IPLinkEventArgs args = new IPLinkEventArgs();
			
			if (OnMessage != null)
			{
				// GetBuffer returns the stream's whole backing array, which can be longer than the
				// data written. Slicing from 0 to Length limits decoding to the received bytes
				// only.
				args.message = new MessageData(Response.GetBuffer(), 0, (int)Response.Length).ToEncodedString();
				args.linkID	= ID;
				OnMessage(this, args);
			
			}
		}
		private void FireOnTerminatedEvent()
		{
			IPLinkEventArgs args = new IPLinkEventArgs();
			
			if (OnTerminated != null)
			{
				args.linkID	= ID;
				OnTerminated(this, args);
			}
		}

        private void FireOnConnectedEvent()
		{
			IPLinkEventArgs args = new IPLinkEventArgs();
			
			if (OnConnected != null)
			{
				args.linkID	= ID;
				OnConnected(this, args);
			}
		}

		#endregion



		#region Properties

		public string IPAddress
		{
			get
			{
				return ipAddress;
			}
			set
			{
				ipAddress = value;
			}
		}

		public int Port
		{
			get
			{
				return port;
			}
			set
			{
				port = value;
			}
		}

		public bool Connected
		{
			get
			{
				// True only when the socket reports connected and the caller has also set the
				// flag, for example true and false gives false.
				return client.Connected && connected;
			}
            set
            {
                connected = value;
            }

		}
		/// <summary>
		/// Switching this changes which path handles replies, so toggling it while data is pending
		/// moves that data to the other path.
		/// </summary>
		public bool Blocking
		{
			get
			{
				return blocking;
			}
			set
			{
				blocking = value;
			}
		}
		public string ID
		{
			get
			{
				return id;
			}
			set
			{
				id = value;
			}
		}
        public System.IO.MemoryStream Response
        {
            get
            {
                return response;
            }
        }
        public int ResponseTimeout
        {
            get
            {
                return responseTimeout;
            }
            set
            {
                responseTimeout = value;
            }
        }

        public string RemoteID
        {
            get
            {
                return remoteID;
            }
            set
            {
                remoteID = value;
            }
        }

        public string From
        {
            get
            {
                return from;
            }
            set
            {
                from = value;
            }
        }
        public Type MonitorMessageType
        {
            get
            {
                return monitorMessageType;
            }
            set
            {
                monitorMessageType = value;
            }
        }

        /// <summary>
        /// Exposes the client's underlying socket directly.
        /// </summary>
        public System.Net.Sockets.Socket Socket
        {
            get
            {
                return client.Socket;
            }
        }
		#endregion
	}
}
