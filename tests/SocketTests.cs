/*
 * Drives the socket layer over loopback TCP. SocketHandler tests start a handler on a listening
 * socket of their own, answer each received buffer through the handler's send queue and watch its
 * accept, data and disconnect callbacks. One of them sends a framed AS2805 request from an IPLink
 * and decodes the reply. IPLink is checked against a plain listener for sending, raising received
 * data, blocking until a reply arrives and reporting the peer closing. SocketClient is checked for
 * ordered receives into a buffer window, disconnecting after a reset and connecting again once its
 * listen thread has ended.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using DrameNo;
using DrameNo.AS2805;
using DrameNo.Messaging;
using DrameNo.Sockets;
using Xunit;

namespace DrameNo.Tests
{
    /// <summary>
    /// SocketHandler routes its callbacks through one static instance, so every test that starts
    /// one stays in this class, whose tests run one at a time.
    /// </summary>
    public class SocketHandlerTests
    {
        /// <summary>
        /// These fields are written by handler callbacks on other threads and read by the test
        /// thread, and the disconnected event orders the read of closed after its callback.
        /// </summary>
        SocketHandler handler;
        int port;
        ManualResetEvent disconnected = new ManualResetEvent(false);
        /// <summary>
        /// The endpoint of the most recently accepted client, and of this test's client once it has
        /// disconnected.
        /// </summary>
        EndPoint accepted, closed;
        /// <summary>
        /// An exception thrown while building a reply lands here, because it happens on a handler
        /// thread the test cannot catch; Exchange asserts it is null.
        /// </summary>
        Exception failure;

        // Starts a handler on a listening socket of its own; replyTo answers each received buffer.
        void Start(Func<Stream, MessageData> replyTo)
        {
            // Binding to port 0 lets the system choose a free port, which is read back from the
            // bound endpoint.
            Socket listener = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            listener.Bind(new IPEndPoint(IPAddress.Loopback, 0));
            listener.Listen(5);
            port = ((IPEndPoint)listener.LocalEndPoint).Port;
            handler = new SocketHandler(new[] { listener });
            handler.OnConnectionAccepted += (s, e) => accepted = e.endPoint;
            handler.OnDataAvailable += (s, e) =>
            {
                try
                {
                    // The reply is queued for the endpoint the data came from, and the OnSendData
                    // callback below is what writes it out.
                    handler.Enqueue(replyTo(e.buffer), e.endPoint);
                }
                catch (Exception err)
                {
                    failure = err;
                }
            };
            // This callback writes each queued message's bytes to the socket it is given.
            handler.OnSendData += (s, e) => e.socket.Send(e.data.ToByteArray());
            // A client closed by an earlier test can still be reported here, so only this
            // test's client counts.
            handler.OnDisconnected += (s, e) => { if (e.endPoint.Equals(accepted)) { closed = e.endPoint; disconnected.Set(); } };
            // Run goes on a background thread, leaving the test thread free and keeping a
            // still-running handler from holding the process open.
            new Thread(handler.Run) { IsBackground = true }.Start();
        }

        // Connects a client, sends "hi" and checks the queued reply.
        TcpClient Exchange()
        {
            TcpClient client = new TcpClient("127.0.0.1", port);
            NetworkStream stream = client.GetStream();
            stream.Write(new byte[] { 0x68, 0x69 }, 0, 2);
            // The reply is five bytes, re: plus the two sent, and the loop reads until all five
            // arrive because one Read may return fewer bytes than asked.
            byte[] reply = new byte[5];
            // A missing reply makes Read fail after five seconds instead of hanging the test.
            stream.ReadTimeout = 5000;
            int read = 0;
            while (read < 5)
                read += stream.Read(reply, read, 5 - read);
            Assert.Null(failure);
            Assert.Equal("re:hi", DirectEncoding.DIRECT.GetString(reply));
            // The handler reports the client's local endpoint as accepted, which ties the later
            // callbacks to this client.
            Assert.Equal(client.Client.LocalEndPoint, accepted);
            return client;
        }

        [Fact]
        public void AcceptsReceivesRepliesThroughTheQueueAndReportsTheDisconnect()
        {
            Start(buffer => new MessageData("re:" + new StreamReader(buffer).ReadToEnd()));
            TcpClient client = Exchange();

            client.Close();
            // The wait is bounded, so a missed callback fails the test instead of hanging it.
            Assert.True(disconnected.WaitOne(5000));
            Assert.Equal(accepted, closed);
            // Once disconnected, the endpoint has no socket, so enqueueing for it throws with this
            // message.
            Exception err = Assert.Throws<Exception>(() => handler.Enqueue(new MessageData("late"), closed));
            Assert.Equal("No socket found to send with.", err.Message);
        }

        // Were the reset's endpoint read again from the closed socket, the handler would throw on
        // a pool thread and end the test run.
        [Fact]
        public void AClientThatResetsIsReportedAsDisconnectedAndOthersAreStillServed()
        {
            Start(buffer => new MessageData("re:" + new StreamReader(buffer).ReadToEnd()));
            TcpClient client = Exchange();
            // Linger enabled with zero time makes Close send a reset instead of a normal shutdown.
            client.Client.LingerState = new LingerOption(true, 0);
            client.Client.Close();
            Assert.True(disconnected.WaitOne(5000));
            Assert.Equal(accepted, closed);
            // A new client is still accepted and answered after the reset, which shows the handler
            // kept running.
            Exchange().Close();
        }

        [Fact]
        public void AnAs2805RequestGoesFromAnIPLinkToTheHandlerAndItsReplyComesBack()
        {
            Start(buffer =>
            {
                // The request is parsed with a BCD length header around an AS2805 message with a
                // TPDU header, the same framing the IPLink side builds.
                SocketMessage request = new SocketMessage { Header = new BCDSocketHeader(), Payload = new AS2805Message { Header = new TPDUHeader() } };
                request.Process(buffer);
                AS2805Message asked = (AS2805Message)request.Payload;
                AS2805Message answer = new AS2805Message();
                // The reply swaps the NIIs, so the 123 asserted below as its destination is the
                // source NII of the request.
                answer.Header = new TPDUHeader { DestNII = ((TPDUHeader)asked.Header).SourceNII, SourceNII = ((TPDUHeader)asked.Header).DestNII };
                // The reply type is the request type plus ten, which the assertion below expects
                // to be 210.
                answer.Type = asked.Type + 10;
                answer.STAN = asked.STAN;
                answer.ResponseCode = "00";
                SocketMessage reply = new SocketMessage { Header = new BCDSocketHeader(), Payload = answer };
                reply.Create();
                return reply.RawData;
            });

            IPLink link = new IPLink("POS1", "127.0.0.1", port, "POS", "HOST", null);
            // In blocking mode SendMessage waits for the reply and keeps it in Response.
            link.Blocking = true;
            Assert.True(link.Connect());
            // Connect alone does not enable sending; SendMessage refuses until Connected is set,
            // as IPLinkTests shows.
            link.Connected = true;
            SocketMessage outgoing = new SocketMessage { Header = new BCDSocketHeader(), Payload = AS2805Tests.Request() };
            outgoing.Create();
            Assert.True(link.SendMessage(outgoing.RawData.ToString()));
            link.Disconnect();
            Assert.Null(failure);

            // The kept response is parsed with the same header and payload types used to build it.
            SocketMessage incoming = new SocketMessage { Header = new BCDSocketHeader(), Payload = new AS2805Message { Header = new TPDUHeader() } };
            Assert.True(incoming.Process(link.Response) > 0);
            AS2805Message answered = (AS2805Message)incoming.Payload;
            Assert.Equal(210, answered.Type);
            Assert.Equal(42, answered.STAN);
            Assert.Equal("00", answered.ResponseCode);
            Assert.Equal(123, ((TPDUHeader)answered.Header).DestNII);
        }
    }

    public class IPLinkTests
    {
        [Fact]
        public void SendsRaisesEachMessageWaitsForAReplyWhenBlockingAndReportsThePeerClosing()
        {
            TcpListener server = new TcpListener(IPAddress.Loopback, 0);
            server.Start();
            int port = ((IPEndPoint)server.LocalEndpoint).Port;
            IPLink link = new IPLink("L1", "127.0.0.1", port, "me", "peer", null);
            IPLinkEventArgs message = null, terminated = null;
            ManualResetEvent gotMessage = new ManualResetEvent(false), gotTerminated = new ManualResetEvent(false);
            link.OnMessage += (s, e) => { message = e; gotMessage.Set(); };
            link.OnTerminated += (s, e) => { terminated = e; gotTerminated.Set(); };

            Assert.True(link.Connect());
            // A successful Connect is not enough, and SendMessage returns false until the caller
            // sets Connected.
            Assert.False(link.SendMessage("refused until the caller says it is connected"));
            link.Connected = true;
            TcpClient peer = server.AcceptTcpClient();
            NetworkStream stream = peer.GetStream();
            stream.ReadTimeout = 5000;

            Assert.True(link.SendMessage("ping"));
            byte[] buffer = new byte[4];
            // The message arrives at the peer as its bytes, unchanged.
            Assert.Equal(4, stream.Read(buffer, 0, 4));
            Assert.Equal("ping", DirectEncoding.DIRECT.GetString(buffer));
            stream.Write(new byte[] { 0x70, 0x6f, 0x01 }, 0, 3);
            Assert.True(gotMessage.WaitOne(5000));
            // The 0x01 byte reaches the event as a backslash and two hex digits, the escape form
            // that Utils.Encode produces.
            Assert.Equal("po\\01", message.message);
            Assert.Equal("L1", message.linkID);

            link.Blocking = true;
            // A blocking SendMessage waits for the answer, so the peer reads the three request
            // bytes and answers from another thread.
            Thread answer = new Thread(() =>
            {
                stream.Read(buffer, 0, 3);
                stream.Write(new byte[] { 0x61, 0x63, 0x6b }, 0, 3);
            });
            answer.Start();
            Assert.True(link.SendMessage("req"));
            Assert.Equal("ack", DirectEncoding.DIRECT.GetString(link.Response.ToArray()));

            link.Blocking = false;
            // Closing the peer must raise OnTerminated carrying the link's id.
            server.Stop();
            peer.Close();
            Assert.True(gotTerminated.WaitOne(5000));
            Assert.Equal("L1", terminated.linkID);
            link.Disconnect();
        }
    }

    public class SocketClientTests
    {
        [Fact]
        public void ReceivesInOrderUpToTheBufferAndDisconnectsAfterThePeerResets()
        {
            TcpListener server = new TcpListener(IPAddress.Loopback, 0);
            server.Start();
            SocketClient client = new SocketClient();
            string disconnected = null;
            // An empty fail handler is attached here, while the reconnect test leaves it unset.
            client.OnSocketFail += (s, e) => { };
            client.OnDisconnect += (s, e) => disconnected = e.message;
            Assert.True(client.Connect("127.0.0.1", ((IPEndPoint)server.LocalEndpoint).Port, false));
            Socket peer = server.AcceptSocket();
            // Stopping the listener only stops new connections, and the accepted socket stays
            // open.
            server.Stop();

            peer.Send(DirectEncoding.DIRECT.GetBytes("0123456789ABCDEFGHIJ"));
            Assert.True(client.WaitForData(5000));
            byte[] buffer = new byte[12];
            // Each Receive fills ten bytes from index 1 of the buffer, and two calls return the
            // twenty bytes sent, in order.
            Assert.True(client.Receive(buffer, 1, 10));
            Assert.Equal("0123456789", DirectEncoding.DIRECT.GetString(buffer, 1, 10));
            Assert.True(client.Receive(buffer, 1, 10));
            Assert.Equal("ABCDEFGHIJ", DirectEncoding.DIRECT.GetString(buffer, 1, 10));

            peer.LingerState = new LingerOption(true, 0);
            peer.Close();
            // Poll reports the socket readable once the reset arrives, so Disconnect below runs
            // after the client can see it.
            Assert.True(client.Socket.Poll(5000000, SelectMode.SelectRead));
            Assert.True(client.Disconnect());
            Assert.False(client.Connected);
            Assert.NotNull(disconnected);
        }

        // With no fail handler, the failed reconnect throws on the listen thread and ends it.
        [Fact]
        public void ConnectsAgainAfterTheListenThreadHasEnded()
        {
            TcpListener first = new TcpListener(IPAddress.Loopback, 0), second = new TcpListener(IPAddress.Loopback, 0);
            first.Start();
            second.Start();
            // KeepConnected makes the client try again once the first server closes its
            // connection, and with that server stopped the attempt fails.
            SocketClient client = new SocketClient { KeepConnected = true };
            ManualResetEvent terminated = new ManualResetEvent(false);
            client.OnTerminated += (s, e) => terminated.Set();
            Assert.True(client.Connect("127.0.0.1", ((IPEndPoint)first.LocalEndpoint).Port, true));
            first.AcceptTcpClient().Close();
            first.Stop();
            // OnTerminated signals that the listen thread has ended.
            Assert.True(terminated.WaitOne(5000));
            Thread.Sleep(1000);

            // Connecting again must give a working client even though the earlier listen thread
            // has ended.
            Assert.True(client.Connect("127.0.0.1", ((IPEndPoint)second.LocalEndpoint).Port, true));
            TcpClient peer = second.AcceptTcpClient();
            Assert.True(client.Disconnect());
            peer.Close();
            second.Stop();
        }
    }
}
