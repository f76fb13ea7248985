#region Using directives
using System;
using System.Text;
using System.Threading;
using System.ComponentModel;
using System.Net;
using System.Net.Sockets;
using System.IO;
#endregion

namespace DrameNo.Sockets
{
    #region Events.
    /// <summary>
    /// SocketClient events.
    /// </summary>
    public class SocketClientEventArgs : EventArgs
    {
        /// <summary>
        /// A string containing event text.
        /// </summary>
        public string message;
    }
    #endregion
    /// <summary>
    /// A TCP socket client as a component.
    /// </summary>
    public class SocketClient : System.ComponentModel.Component
    {
        #region Events and Delegates

        /// <summary>All client side socket event handlers should match this protoype.</summary>
        public delegate void SocketClientEventHandler(object sender, SocketClientEventArgs e);
        
        /// <summary>Triggers when a connection is established to a remote socket.</summary>
        public event SocketClientEventHandler OnConnect;

        /// <summary>Triggers before a socket attempts to connect to a remote socket.</summary>
        public event SocketClientEventHandler OnConnecting;
        
        /// <summary>Triggers when a connection is lost from a remote socket.</summary>
        public event SocketClientEventHandler OnDisconnect;

        /// <summary>Triggers on Send</summary>
        public event SocketClientEventHandler OnSendData;

        /// <summary>Triggers on Receive</summary>
        public event SocketClientEventHandler OnReceiveData;
        
        /// <summary>Triggers when a bag of bytes(socket) is waiting to be read.</summary>
        public event SocketClientEventHandler OnDataWaiting;

        /// <summary>Triggers when a client socket has a fail event.</summary>
        public event SocketClientEventHandler OnSocketFail;

        /// <summary>Triggers when a client socket listen thread has been terminated.</summary>
        public event SocketClientEventHandler OnTerminated;

        /// <summary>Triggers when a client socket loses its connection.</summary>
        public event SocketClientEventHandler OnNotConnected;
        #endregion

        #region  Private Data Members
        // Client TCP socket.
        private System.Net.Sockets.Socket theSocket;
        // Optional Network stream client TCP socket.
        private System.Net.Sockets.NetworkStream SocketStream;
        // Optional thread object for listening to server TCP socket messages
        // which are independent of the client.
        private System.Threading.Thread thread;
        // OnRead value server TCP socket message thread handler object.
        private SocketThread socketThread;
        // IPEndpoint of connection
        private IPEndPoint remoteEP;
        /// <summary>
        /// This is read only when a socket is created, so a change takes effect on the next
        /// connect.
        /// </summary>
        private ProtocolType protocolType;

        private bool connected;
        private bool keepConnected;
        #endregion

        #region Constructors/Destructors

        /// <summary>Constructor</summary>
        public SocketClient()
            : base()
        {
            Initialize();
        }

        /// <summary>Constructor with IContainer.</summary>
        public SocketClient(System.ComponentModel.IContainer container)
            : base()
        {
            //
            // Required for Windows.Forms Class Composition Designer support
            //
            container.Add(this);
            Initialize();
        }

        /// <summary>Destructors</summary>
        ~SocketClient()
        {
            // This disconnects only when a connection is still flagged as open.
            if (Connected)
                Disconnect();
        }
        #endregion


        private void Initialize()
        {
            connected = false;
            keepConnected = false;
            remoteEP = null;
            theSocket = null;
            socketThread = null;
            protocolType = ProtocolType.Tcp;
        }


        #region Private methods.
        /// <summary>Used as a TimerCallback delegate.</summary>
        static void TimedOut(Object state)
        {
            TimerState timerState = (TimerState)state;
            if (timerState.timer != null)
            {
                timerState.timer.Dispose();
            }
            timerState.timer = null;
        }

        // The state handed to TimedOut: the timer that it disposes of.
        class TimerState
        {
            public System.Threading.Timer timer;
        }

        /// <summary>
        /// A new socket is created on every attempt, so a reconnect never reuses a closed one. On
        /// failure the stream is cleared and false is returned. If no fail handler is attached, the
        /// fail event throws from inside this catch.
        /// </summary>
        private bool ConnectSocket(IPEndPoint remoteEP)
        {
            try
            {
                // The socket is always IPv4. An IPv6 endpoint makes Connect throw, and that is
                // reported through the fail event.
                theSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, protocolType);

                FireOnConnectingEvent("Trying to connect to: " + remoteEP.ToString());
                Socket.Connect(remoteEP);

                // This is set before the stream and the connect event exist, so a handler that
                // throws during the connect event still leaves Connected true.
                connected = true;

                // Optional: Use this for write and read services to the host.
                SocketStream = new NetworkStream(Socket);

                FireOnConnectEvent("Connected to: " + Socket.RemoteEndPoint.ToString());

            }
            catch (Exception err)
            {
                connected = false;
                SocketStream = null;
                FireOnSocketFailEvent(err.ToString());
                return false;
            }

            return true;
        }

        /// <summary>
        /// The stream is closed before the socket is shut down, because the stream wraps this
        /// socket. The endpoint text comes from the endpoint connected to, since RemoteEndPoint
        /// is gone after Close or a reset.
        /// </summary>
        private bool DisconnectSocket()
        {
            try
            {

                // shutdown message
                string s = remoteEP.ToString();

                SocketStream.Close();
                // A peer that has reset the connection makes Shutdown throw; the socket is
                // closed all the same.
                try
                {
                    Socket.Shutdown(SocketShutdown.Both);
                }
                catch (SocketException)
                {
                }
                Socket.Close();
                
                theSocket = null;
                connected = false;
                FireOnDisconnectEvent("Disconnection from " + s + " complete.");
            }
            catch (Exception err)
            {
                FireOnSocketFailEvent(err.ToString());
                return false;
            }

            return true;
        }

        /// <summary>
        /// Both checks raise the fail event, which throws when no fail handler is attached.
        /// </summary>
        private bool CanReceive()
        {
            if (!Connected)
            {
                FireOnSocketFailEvent("No connection available to receive on.");
                return false;
            }

            // This is a non-blocking check. Data that arrives just after it is not waited for;
            // WaitForData does that waiting.
            if (!SocketStream.DataAvailable)
            {
                FireOnSocketFailEvent("No data available to receive.");
                return false;
            }

            return true;
        }
        #endregion

        #region Public methods.
        /// <summary>
        /// Opens a socket connection to the remote host.
        /// </summary>
        /// <param name="hostName">Host name or IPV4 address of the destination listener port.</param>
        /// <param name="port">IPV4 port on the remote host (i.e. int 8010).</param>
        /// <param name="useListenThread">Activate listen thread?</param>
        /// <returns>true on success, false on failure.</returns>
        public bool Connect(string hostName, int port, bool useListenThread)
        {
            // Already open?
            if (Connected)
            {
                FireOnSocketFailEvent("Already connected to " + Socket.RemoteEndPoint.ToString());
                return false;
            }

            try
            {
                // Only the first resolved address is tried. A name that resolves to nothing fails
                // on the index and is reported as a DNS failure.
                IPAddress[] hosts = Dns.GetHostAddresses(hostName);
                remoteEP = new IPEndPoint(hosts[0], port);
            }
            catch
            {
                FireOnSocketFailEvent("DNS resolution failed: " + hostName);
                return false;
            }

            // Make the connection.  
            if (!ConnectSocket(remoteEP))
                return false;

            // Optional:  Start a listen thread for reading service notifications from the remote host.
            if (useListenThread)
            {
                // Create the socket receive thread.
                if (socketThread == null)
                {
                    // The thread object and its handlers are created once and kept across
                    // reconnects, so the handlers are never attached twice.
                    socketThread = new SocketThread();
                    // Attach the socket thread callback delegates.
                    socketThread.OnDataAvailable += new SocketThread.SocketEventHandler(socketThread_OnDataAvailable);
                    socketThread.OnNotConnected += new SocketThread.SocketEventHandler(socketThread_OnNotConnected);
                    socketThread.OnTerminated += new SocketThread.SocketEventHandler(socketThread_OnTerminated);
                }

                // Create the socket receive thread.
                if (thread == null || !thread.IsAlive)
                {
                    // The thread is created again once it has ended, and started only if it is
                    // not already running. After Disconnect both it and its handler object are
                    // recreated.
                    thread = new Thread(new ThreadStart(socketThread.Run));
                    thread.Name = "SocketThread: " + remoteEP.ToString() + " - " + DateTime.Now.ToString("HH:mm:ss");
                }

                // Set the socket in the socket receive thread.
                if (connected)
                    socketThread.AttachSocket(Socket);

                // Start the socket receive thread.
                if (!thread.IsAlive)
                    thread.Start();
            }

            return connected;
        }


        /// <summary>
        /// Waits for network stream data to return within a given time frame..
        /// </summary>
        /// <param name="milliseconds">Number of milliseconds to wait before timeout.</param>
        /// <returns>true if data is available, false if socket fail or timeout.</returns>
        public bool WaitForData(int milliseconds)
        {
            // Wait for incoming data.
            // Note: The call to any network functions is time-consuming, so caution should be used
            // when its called in code that needs to execute quickly.
            bool success = false;

            int startTickCount = System.Environment.TickCount;
            // The wait is polled every 10 ms. For example, 500 ms gives about 50 checks before the
            // method reports a timeout.
            int stopTickCount = startTickCount + milliseconds;	//Timeout;

            while (success == false && System.Environment.TickCount < stopTickCount)
            {
                if (SocketStream.DataAvailable)
                {
                    FireOnDataWaitingEvent("Data waiting at " + Socket.RemoteEndPoint.ToString() + ".");
                    success = true;
                    break;
                }

                System.Threading.Thread.Sleep(10);
            }

            if (success == false)
            {
                FireOnSocketFailEvent("Data request timed out.");
            }

            return success;
        }


        /// <summary>
        /// Close the socket connection with the remote host.
        /// </summary>
        /// <returns>true on success, false on failure.</returns>
        public bool Disconnect()
        {
            // The listen thread is aborted before the socket closes, so the thread does not see
            // the close as a lost connection and trigger a reconnect.
            try
            {
                if (socketThread != null)
                {
                    // Abort the Socket Thread
                    if (thread != null)
                    {
                        thread.Abort();
                        thread = null;
                    }

                    // Finish with the Socket Thread
                    socketThread = null;
                }
            }
            catch (Exception err)
            {
                FireOnSocketFailEvent(err.ToString());
                return false;
            }

            // Already closed?
            if (!Connected)
            {
                FireOnSocketFailEvent("No connection available to disconnect from.");
                return false;
            }

            // Its result is not passed on. Failures surface only through the fail event.
            DisconnectSocket();

            return true;
        }


        /// <summary>
        /// Sends a byte buffer to a server.
        /// </summary>
        /// <param name="bytes">The buffer holding the data to send.</param>
        /// <param name="offset">The position in the buffer to start sending from.</param>
        /// <param name="length">The number of bytes to send.</param>
        /// <returns>true on success, false on failure.</returns>
        public bool Send(byte[] bytes, int offset, int length)
        {
            // Make sure we are connected still.
            if (!Connected)
            {
                FireOnSocketFailEvent("No connection available to send on.");
                return false;
            }

            try
            {
                // The write blocks until the stream accepts the bytes. Any exception, including a
                // closed connection, is reported as a fail event and returns false.
                SocketStream.Write(bytes, offset, length);
                FireOnSendDataEvent(string.Format("Sent {0} bytes to " + Socket.RemoteEndPoint.ToString() + ".", length));
            }
            catch (Exception err)
            {
                FireOnSocketFailEvent(err.ToString());
                return false;
            }

            return true;
        }

        /// <summary>
        /// Sends a string to be sent to a server.
        /// </summary>
        /// <param name="str">Protocol formatted string with terminated indicator.</param>
        /// <returns>true on success, false on failure.</returns>
        public bool Send(string str)
        {
            // Make sure we are connected still.
            if (!Connected)
            {
                FireOnSocketFailEvent("No connection available to send on.");
                return false;
            }

            // Convert the string to bytes.
            Byte[] sendBytes = DirectEncoding.DIRECT.GetBytes(str);

            try
            {
                SocketStream.Write(sendBytes, 0, sendBytes.Length);
                FireOnSendDataEvent(string.Format("Sent {0} bytes to " + Socket.RemoteEndPoint.ToString() + ".", sendBytes.Length));
            }
            catch (Exception err)
            {
                FireOnSocketFailEvent(err.ToString());
                return false;
            }

            return true;
        }


        /// <summary>
        /// Sends the contents of a memory stream to a server.
        /// </summary>
        /// <param name="stream">The stream holding the data to send.</param>
        /// <returns>true on success, false on failure.</returns>
        public bool Send(MemoryStream stream)
        {
            // Make sure we are connected still.
            if (!Connected)
            {
                FireOnSocketFailEvent("No connection available to send on.");
                return false;
            }

            try
            {
                // WriteTo sends the whole buffer regardless of the stream's current Position.
                stream.WriteTo(SocketStream);
                FireOnSendDataEvent("Stream data sent.");
            }
            catch (Exception err)
            {
                FireOnSocketFailEvent(err.ToString());
                return false;
            }

            return true;
        }


        /// <summary>
        /// Read data from a remote socket.
        /// </summary>
        /// <param name="bytes">The buffer to receive the data into.</param>
        /// <param name="offset">The position in the buffer to store the data at.</param>
        /// <param name="length">The maximum number of bytes to read.</param>
        /// <returns>true on success, false on failure.</returns>
        public bool Receive(byte[] bytes, int offset, int length)
        {
            // Make sure we are connected still and data is available.
            if (!CanReceive())
                return false;

            int totalBytesReceived;

            try
            {
                totalBytesReceived = 0;
                // Each read goes on where the last one ended; what does not fit waits for the
                // next call.
                while (SocketStream.DataAvailable && totalBytesReceived < length)
                {
                    totalBytesReceived += SocketStream.Read(bytes, offset + totalBytesReceived, length - totalBytesReceived);
                }

                FireOnReceiveDataEvent("Data received.");
            }
            catch (Exception err)
            {
                FireOnSocketFailEvent(err.ToString());
                return false;
            }

            return true;
        }

        /// <summary>
        /// Read data from a remote socket.
        /// </summary>
        /// <param name="stream">The stream to receive the data into.</param>
        /// <returns>true on success, false on failure.</returns>
        public bool Receive(MemoryStream stream)
        {
            // Make sure we are connected still and data is available.
            if (!CanReceive())
                return false;

            byte[] bytes;
            int byteCount;

            try
            {
                // Available data is drained in 256-byte chunks. The loop stops as soon as the
                // stream reports no more data, so a message still in transit may be split across
                // calls.
                bytes = new byte[256];
                byteCount = 0;

                while (SocketStream.DataAvailable)
                {
                    byteCount = SocketStream.Read(bytes, 0, bytes.Length);
                    stream.Write(bytes, 0, byteCount);
                }

                // Return the stream to the beginning of the accumulated data.
                stream.Position = 0;

                FireOnReceiveDataEvent("XML data received.");
            }
            catch (Exception err)
            {
                FireOnSocketFailEvent(err.ToString());
                return false;
            }

            return true;
        }
        #endregion

        #region Event Firing Functions.

        // Firing Client socket events
        private void FireOnConnectingEvent(string theMessage)
        {
            SocketClientEventArgs e = new SocketClientEventArgs();
            if (OnConnecting != null)
            {
                e.message = theMessage;
                OnConnecting(this, e);
            }
        }
        private void FireOnConnectEvent(string theMessage)
        {
            SocketClientEventArgs e = new SocketClientEventArgs();
            if (OnConnect != null)
            {
                e.message = theMessage;
                OnConnect(this, e);
            }
        }
        private void FireOnDisconnectEvent(string theMessage)
        {
            SocketClientEventArgs e = new SocketClientEventArgs();
            if (OnDisconnect != null)
            {
                e.message = theMessage;
                OnDisconnect(this, e);
            }
        }
        private void FireOnReceiveDataEvent(string theMessage)
        {
            SocketClientEventArgs e = new SocketClientEventArgs();
            if (OnReceiveData != null)
            {
                e.message = theMessage;
                OnReceiveData(this, e);
            }
        }
        private void FireOnSendDataEvent(string theMessage)
        {
            SocketClientEventArgs e = new SocketClientEventArgs();
            if (OnSendData != null)
            {
                e.message = theMessage;
                OnSendData(this, e);
            }
        }
        private void FireOnDataWaitingEvent(string theMessage)
        {
            SocketClientEventArgs e = new SocketClientEventArgs();
            if (OnDataWaiting != null)
            {
                e.message = theMessage;
                OnDataWaiting(this, e);
            }
        }
        private void FireOnNotConnectedEvent(string theMessage)
        {
            SocketClientEventArgs e = new SocketClientEventArgs();
            if (OnNotConnected != null)
            {
                e.message = theMessage;
                OnNotConnected(this, e);
            }
        }
        private void FireOnTerminatedEvent(string theMessage)
        {
            SocketClientEventArgs e = new SocketClientEventArgs();
            if (OnTerminated != null)
            {
                e.message = theMessage;
                OnTerminated(this, e);
            }
        }
        /// <summary>
        /// Every failure path in this class reports through here. Without a fail handler, the
        /// message is thrown as an exception instead, including from inside catch blocks and the
        /// listen thread.
        /// </summary>
        private void FireOnSocketFailEvent(string theMessage)
        {
            SocketClientEventArgs e = new SocketClientEventArgs();
            if (this.OnSocketFail != null)
            {
                e.message = theMessage;
                OnSocketFail(this, e);
            }
            else
            {
                throw new Exception(theMessage);
            }
        }
        #endregion

        #region Properties.
        /// <summary>Connection open</summary>
        public bool Connected
        {
            get { return connected; }
        }

        /// <summary>
        /// The protocol type of the socket
        /// </summary>
        public ProtocolType ProtocolType
        {
            get { return protocolType; }
            set { protocolType = value; }
        }

        /// <summary>
        /// When true, a lost connection detected by the listen thread triggers one immediate
        /// reconnect to the last endpoint.
        /// </summary>
        public bool KeepConnected
        {
            get { return keepConnected; }
            set { keepConnected = value; }
        }

        
        /// <summary>The connection memeber.</summary>
        public Socket Socket
        {
            get { return theSocket; }
        }
        #endregion

        #region SocketThread events.
        private void socketThread_OnDataAvailable(object sender, SocketEventArgs e)
        {
            FireOnDataWaitingEvent("Data waiting from: " + remoteEP.ToString());
        }

        private void socketThread_OnNotConnected(object sender, SocketEventArgs e)
        {
            FireOnNotConnectedEvent("Connection down:  " + remoteEP.ToString());
            // Only one reconnect is tried for each notification. On success, the new socket is
            // handed to the same listen thread.
            if (keepConnected && remoteEP != null && ConnectSocket(remoteEP))
            {
                if (socketThread != null)
                    socketThread.AttachSocket(Socket);
            }
        }

        private void socketThread_OnTerminated(object sender, SocketEventArgs e)
        {
            // RemoteEndPoint is read before the flag is cleared, so the socket must still exist
            // when this runs.
            FireOnTerminatedEvent("Connection terminated: " + Socket.RemoteEndPoint.ToString());
            connected = false;
        }
        #endregion
    }
}
