using System;
using System.Net.Sockets;

namespace DrameNo.Sockets
{
	/// <summary>
	/// Polls one socket and reports its state through three events. Run never returns, so it needs
	/// a thread of its own.
	/// </summary>
	public class SocketThread 
	{
        public delegate void SocketEventHandler(object sender, SocketEventArgs e);

		public event SocketEventHandler OnDataAvailable;
		
		public event SocketEventHandler OnNotConnected;
		
		public event SocketEventHandler OnTerminated;
			

		private Socket socket = null;

		// Empty constructor
		public SocketThread()
		{
			socket = null;
		}

		// Set the socket when we construct the object
		public SocketThread(Socket aSocket)
		{
			socket = aSocket;
		}

		// Controlled assignment to prevent overwriting a valid socket.
		public bool AttachSocket(Socket aSocket)
		{
			if (socket == null || !socket.Connected)
				socket = aSocket;
			else
				return false;

			return true;
		}

		// This method does not exit.
		public void Run()
		{
			// Runs forever
			while(true)
			{            
				// Waits up to 10 microseconds for readability on each pass, then sleeps 100 ms, so
				// data is noticed at most about ten times a second.
				if((socket != null) && (socket.Connected))
				{
					// Wait for data (on or off the socket)
					if (socket.Poll(10,SelectMode.SelectRead)) 
					{
						// A readable socket with zero bytes available means the peer closed the
						// connection, so this is reported as termination rather than as data.
						if (socket.Available == 0)
						{
							FireOnTerminatedEvent();
							// Close the connection
							Socket.Disconnect(true);
						}
						else 
						{
							// FireOnDataAvailable Event
							FireOnDataAvailableEvent();
						}
					}

					// Pause briefly before polling again.
					System.Threading.Thread.Sleep(100);
				}
				else
				{
					// Raised about every five seconds for as long as no connected socket is held.
					FireOnNotConnectedEvent();
					System.Threading.Thread.Sleep(5000);  // Check a little less often.
				}
			} // forever
		} // run
		
		private void FireOnDataAvailableEvent()
		{
			SocketEventArgs e = new SocketEventArgs();
			// The data and termination events throw when no handler is attached, which ends Run.
			// The not-connected event is simply skipped.
			if (OnDataAvailable != null)
				OnDataAvailable(this, e);
			else
			{
				throw new Exception("No OnDataAvailable event handler defined.");
			}
		}

		private void FireOnNotConnectedEvent()
		{
			SocketEventArgs e = new SocketEventArgs();
			if (OnNotConnected != null)
				OnNotConnected(this,e);
		}

		private void FireOnTerminatedEvent()
		{
			SocketEventArgs e = new SocketEventArgs();
			if (OnTerminated != null)
				OnTerminated(this, e);
			else
			{
				throw new Exception("No OnTerminated event handler defined.");
			}
		}

		public Socket Socket 
		{
			get { return socket;  }
		}
	}
}
