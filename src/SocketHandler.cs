using System;
using System.IO;
using System.Collections;
using System.Threading;
using System.Net;
using System.Net.Sockets;

namespace DrameNo
{
    /// <summary>
    /// This class represents the application logic that handles incoming socket network 
    /// connections, and exchanges of data from and to the EFTPOS applications.
    /// </summary>
    /// <remarks>
    ///  This class will operate as a thread, and perform incoming socket listens for
    ///  new TCP/IP connections on a range of different ports and IP addresses. It will handle messaging
    ///  via socket, and make sure that messages received are handed over to the EFTPOS applications.
    /// </remarks>
    public class SocketHandler
    {
        /// <summary>
        /// These sockets are expected to be bound and listening already. This class only accepts on
        /// them.
        /// </summary>
        private Socket[] listenSocketArray;
        private ArrayList sendSocketArray;
        private Queue sendQueue;

        #region Thread hook.
        /// <summary>
        /// A static thread object of this class.
        /// </summary>
        public static SocketHandler thisThread;
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="aSocketArray">The sockets the listener should accept connections on.</param>
        public SocketHandler(Socket[] aSocketArray)
        {
            // Listen
            listenSocketArray = new Socket[aSocketArray.Length];
            aSocketArray.CopyTo(listenSocketArray, 0);

            // Static callbacks route to this field, so only the most recently constructed handler
            // receives accept, read and disconnect events.
            thisThread = this;

            sendQueue = new Queue();
            sendSocketArray = new ArrayList();
        }

        /// <summary>
        /// Running method, for threading.
        /// </summary>
        public void Run()
        {
            // Start listen Socket threads.
            object item = null;

            // One accept is started for each listening socket. Each callback starts the next one,
            // so every socket has one pending accept at a time.
            foreach (Socket socket in listenSocketArray)
            {
                socket.BeginAccept(new AsyncCallback(AcceptCallback), socket);
            }

            // This runs forever on its own thread. It sends at most one queued item per 10 ms
            // pass, so a 20-item backlog takes at least about 200 ms to drain.
            while (true)
            {
                lock (sendQueue.SyncRoot)
                {
                    if (sendQueue.Count > 0)
                        item = sendQueue.Dequeue();
                }

                if (item != null)
                {
                    SendObject obj = (SendObject)item;
                    this.FireOnSendDataEvent(obj.socket, obj.message);
                    item = null;
                }

                Thread.Sleep(10);
            }
        }


        /// <summary>
        /// Accept callback from the remote host.
        /// </summary>
        /// <param name="ar">Call back structure.</param>
        public static void AcceptCallback(IAsyncResult ar)
        {
            Socket listener = (Socket)ar.AsyncState;

            Socket handler = listener.EndAccept(ar);

            // This registers the socket for replies before any data is read, so Enqueue can find
            // it once its first message arrives. The event throws if no accept handler is
            // attached.
            SocketHandler.thisThread.FireOnConnectionAcceptedEvent(handler.RemoteEndPoint, handler);

            // Create the state object.
            StateObject state = new StateObject();
            state.workSocket = handler;
            state.remoteEndPoint = handler.RemoteEndPoint;
            handler.BeginReceive(state.buffer, 0, StateObject.BufferSize, 0, new AsyncCallback(SocketHandler.ReadCallback), state);
            // The next accept is started only after this connection is set up. An exception above
            // means this listener stops accepting.
            listener.BeginAccept(new AsyncCallback(AcceptCallback), listener);
        }


        /// <summary>
        /// Data read call back from the remote host.
        /// </summary>
        /// <param name="ar">Call back structure.</param>
        public static void ReadCallback(IAsyncResult ar)
        {
            StateObject state = (StateObject)ar.AsyncState;
            Socket handler = state.workSocket;

            // Each receive yields its own stream of at most 1024 bytes. One call may hold part of
            // a message or several messages.
            MemoryStream stream = new MemoryStream();

            int bytesRead = 0;
            try
            {
                bytesRead = handler.EndReceive(ar);
            }
            catch (SocketException socketErr)
            {
                // A connection reset leaves bytesRead at 0, so it is handled as an ordinary
                // disconnect. Any other socket error sets it to -1, which raises no event and
                // starts no further receive.
                if (socketErr.ErrorCode != (int)SocketError.ConnectionReset)
                {
                    bytesRead = -1;
                }
            }

            if (bytesRead > 0)
            {
                stream.Write(state.buffer, 0, bytesRead);
                stream.Position = 0;
                SocketHandler.thisThread.FireOnDataAvailableEvent(state.remoteEndPoint, stream, state.workSocket);
                // The receive is restarted only after the data handler returns, so reads on one
                // connection are handled one at a time.
                handler.BeginReceive(state.buffer, 0, StateObject.BufferSize, 0, new AsyncCallback(SocketHandler.ReadCallback), state);
            }
            else if (bytesRead == 0)
            {
                SocketHandler.thisThread.FireOnDisconnectedEvent(state.remoteEndPoint, state.workSocket);
            }
        }

        /// <summary>
        ///  Used by socket threads to send back messages to POS.
        /// </summary>
        /// <param name="message">The data buffer contating XML data to return to POS.</param>
        /// <param name="socketEndPoint">The Endpoint identifier of the socket to return the data on.</param>
        public void Enqueue(MessageData message, EndPoint socketEndPoint)
        {
            // A reply can be queued only to an endpoint that is still registered, that is,
            // accepted and not yet disconnected.
            SendObject obj = new SendObject();
            Socket socket = GetSocket(socketEndPoint);

            if (socket == null)
            {
                throw new Exception("No socket found to send with.");
            }

            obj.message = message;
            obj.socket = socket;
            lock (sendQueue.SyncRoot)
            {
                sendQueue.Enqueue(obj);
            }
        }

        /// <summary>
        /// The same socket list serves accept callbacks, read callbacks and Enqueue, which run on
        /// different threads, hence the lock.
        /// </summary>
        public void AddSocket(Socket aSocket)
        {
            lock (sendSocketArray.SyncRoot)
            {
                foreach (Socket socket in sendSocketArray)
                {
                    if (socket.RemoteEndPoint.Equals(aSocket.RemoteEndPoint))
                        return;
                }

                sendSocketArray.Add(aSocket);
            }
        }

        public void RemoveSocket(Socket aSocket)
        {
            lock (sendSocketArray.SyncRoot)
            {
                sendSocketArray.Remove(aSocket);
            }
        }

        private Socket GetSocket(EndPoint remoteEndPoint)
        {
            lock (sendSocketArray.SyncRoot)
            {
                foreach (Socket socket in sendSocketArray)
                {
                    if (socket.RemoteEndPoint.Equals(remoteEndPoint))
                        return socket;
                }
            }

            return null;
        }
        #endregion

        #region Events and Delegates
        // All server side socket event handlers should match this protoype.
        /// <summary>
        /// Inbound socket event delegates prototype.
        /// </summary>
        /// <param name="sender">Event issuer.</param>
        /// <param name="e">Socket event information.</param>
        public delegate void SocketEventHandler(object sender, SocketEventArgs e);
        #endregion

        #region Fire Events.
        /// <summary>
        /// Triggers when an inbound connection request is accepted.
        /// </summary>
        public event SocketEventHandler OnConnectionAccepted;

        /// <summary>
        /// Triggers when an inbound connection is disconnected.
        /// </summary>
        public event SocketEventHandler OnDisconnected;

        /// <summary>
        /// Triggers when an inbound connection delivers a data buffer.
        /// </summary>
        public event SocketEventHandler OnDataAvailable;

        /// <summary>
        /// Triggers when a queued data buffer is to be sent.
        /// </summary>
        public event SocketEventHandler OnSendData;


        /// <summary>
        /// The socket is registered before the handler check, so it stays registered even when the
        /// event throws.
        /// </summary>
        private void FireOnConnectionAcceptedEvent(EndPoint endPoint, Socket socket)
        {
            AddSocket(socket);

            SocketEventArgs e = new SocketEventArgs();
            if (OnConnectionAccepted != null)
            {
                e.endPoint = endPoint;
                e.socket = socket;
                e.message = "Connection accepted from " + endPoint.ToString() + ".";
                OnConnectionAccepted(this, e);
            }
            else
                throw new Exception("No OnConnectionAccepted event handler defined.");
        }

        /// <summary>
        /// The socket is unregistered before the event, so replies queued afterwards for this
        /// endpoint throw in Enqueue.
        /// </summary>
        private void FireOnDisconnectedEvent(EndPoint endPoint, Socket socket)
        {
            RemoveSocket(socket);

            SocketEventArgs e = new SocketEventArgs();
            if (OnDisconnected != null)
            {
                e.endPoint = endPoint;
                e.socket = socket;
                e.message = "Connection closed by " + endPoint.ToString() + ".";
                OnDisconnected(this, e);
            }
            else
                throw new Exception("No OnDisconnected event handler defined.");
        }

        private void FireOnDataAvailableEvent(EndPoint endPoint, Stream buffer, Socket socket)
        {
            SocketEventArgs e = new SocketEventArgs();
            if (OnDataAvailable != null)
            {
                e.endPoint = endPoint;
                e.buffer = buffer;
                // The message text encodes the whole buffer, so reading it moves the stream's
                // Position.
                e.message = "Message received from " + endPoint.ToString() + ": " + Utils.Encode(buffer);
                e.socket = socket;
                OnDataAvailable(this, e);
            }
            else
                throw new Exception("No OnDataAvailable event handler defined.");
        }

        /// <summary>
        /// Sending happens in the handler, on the Run thread, not on the thread that called
        /// Enqueue.
        /// </summary>
        private void FireOnSendDataEvent(Socket socket, MessageData buffer)
        {
            SocketEventArgs e = new SocketEventArgs();
            if (OnSendData != null)
            {
                e.socket = socket;
                e.data = buffer;
                e.message = "Message to send to " + socket.RemoteEndPoint.ToString() + ": " + buffer.ToEncodedString();
                OnSendData(this, e);
            }
            else
                throw new Exception("No OnSendData event handler defined.");
        }
        #endregion
    }

    #region Internal objects.

    /// <summary>
    /// TCP Socket state related data storage, used within a socket thread.
    /// </summary>
    public class StateObject
    {
        /// <summary>Client  socket.</summary>
        public Socket workSocket = null;

        /// <summary>Remote endpoint taken when the connection was accepted.</summary>
        public EndPoint remoteEndPoint = null;

        /// <summary>Size of receive buffer. 1KB</summary>
        public const int BufferSize = 1024;

        // Receive buffer.
        /// <summary>
        /// Receive buffer.
        /// </summary>
        public byte[] buffer = new byte[BufferSize];
    }

    /// <summary>
    /// Socket.SocketHandler event argument object.
    /// </summary>
    public class SocketEventArgs : EventArgs
    {
        /// <summary>
        /// GUI message value or error message.
        /// </summary>
        public string message;
        /// <summary>
        /// Data buffer.
        /// </summary>
        public Stream buffer;
        /// <summary>
        /// Messages' remote origin identifier.
        /// </summary>
        public EndPoint endPoint;
        /// <summary>
        /// Messages' transport socket.
        /// </summary>
        public Socket socket;
        public MessageData data;
    }

    public class SendObject
    {
        public MessageData message;
        public Socket socket;
    }

    #endregion
}
