/*
 * Checks how EFTServerMessage frames are built and parsed, and how EFTServerLink splits them,
 * using real connect and hello frames read from an EftSrvStub. AssertFrame checks built frames
 * byte by byte. The captured greeting is parsed whole, one byte short, and with its type byte
 * changed. It is then fed to a RecordingLink, which exposes the protected processing call and
 * records each hello reply the link produces.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using DrameNo;
using DrameNo.EFTServer;
using DrameNo.Stubs;
using Xunit;

namespace DrameNo.Tests
{
    /// <summary>
    /// A link as a caller derives one, keeping the hello replies it is asked to send.
    /// </summary>
    class RecordingLink : EFTServerLink
    {
        /// <summary>
        /// Filled by SendHelloReply, so its count shows how many hellos this instance answered
        /// across every Process call.
        /// </summary>
        public List<EFTServerMessage> HelloReplies = new List<EFTServerMessage>();

        /// <summary>
        /// Passes the encoded text straight to the protected ProcessEFTServerMessage so tests can
        /// see the messages it splits out.
        /// </summary>
        public EFTServerMessage[] Process(string serverMessage)
        {
            return ProcessEFTServerMessage(serverMessage);
        }

        protected override EFTServerMessage SendHelloReply()
        {
            // The base call comes first so the reply is built and handled as usual; only then is
            // it recorded and returned unchanged.
            EFTServerMessage reply = base.SendHelloReply();
            HelloReplies.Add(reply);
            return reply;
        }
    }

    public class EFTServerTests
    {
        /// <summary>
        /// Checks the frame layout: a two-byte little-endian total length, the type byte at offset
        /// 2, a two-byte little-endian CRC of the body at offsets 4 and 5, and the body from offset
        /// 6; byte 3 is not checked. For the dial frame the body is 9 + 16 + 16 + 1 = 42
        /// characters, so the frame is 48 bytes, with RawData[0] = 48 and RawData[1] = 0.
        /// </summary>
        static void AssertFrame(MessageData frame, char type, string body)
        {
            Assert.Equal(body.Length + 6, frame.Length);
            Assert.Equal(frame.Length, frame.RawData[0] + frame.RawData[1] * 256);
            Assert.Equal((byte)type, frame.RawData[2]);
            ushort crc = Utils.GenCRC(body, body.Length);
            Assert.Equal(crc, frame.RawData[4] + frame.RawData[5] * 256);
            Assert.Equal(body, frame.ToString(6));
        }

        [Fact]
        public void BuildsLineDialHangUpStatusAndTheHelloReply()
        {
            string blanks = new string(' ', 16);
            EFTServerMessage msg = new EFTServerMessage { StreamID = "STREAM" };
            msg.Build_LineDial("HOST1");
            // Host names are right-aligned in a 16-character field, followed by 16 blanks and the
            // one-letter command.
            AssertFrame(msg.Message, '8', "6  STREAM" + "HOST1".PadLeft(16) + blanks + "C");
            msg.Build_LineHangup("HOST1");
            AssertFrame(msg.Message, '8', "6  STREAM" + "HOST1".PadLeft(16) + blanks + "D");
            msg.Build_LineStatus("HOST2");
            AssertFrame(msg.Message, '8', "6  STREAM" + "HOST2".PadLeft(16) + blanks + "S");

            EFTServerMessage hello = new EFTServerMessage { StreamID = "PCEFTPOS" };
            hello.Build_HelloReply();
            // The hello reply body is a space, the 8-character stream ID and 32 blanks: 41
            // characters, which makes a 47-byte frame.
            AssertFrame(hello.Message, '7', " PCEFTPOS" + blanks + blanks);
        }

        // The connect and hello frames that an EFTSRV sends when a link is accepted.
        static byte[] GreetingFrames()
        {
            int port = EftSrvLinkTests.FreePort();
            EftSrvStub stub = EftSrvLinkTests.StartStub("serverA.txt", IPAddress.Loopback, port);
            try
            {
                using (TcpClient client = new TcpClient("127.0.0.1", port))
                {
                    // Exactly 110 bytes are read: the 63-byte connect frame followed by the
                    // 47-byte hello frame.
                    byte[] frames = new byte[63 + 47];
                    NetworkStream stream = client.GetStream();
                    // Read may return fewer bytes than asked for, so the loop keeps reading into
                    // the rest of the buffer.
                    for (int read = 0; read < frames.Length; )
                        read += stream.Read(frames, read, frames.Length - read);
                    return frames;
                }
            }
            finally
            {
                // Runs even if reading throws, so the stub does not stay listening on its port.
                stub.Stop();
            }
        }

        [Fact]
        public void ParsesTheConnectAndHelloFramesOfAServer()
        {
            MessageData frames = new MessageData(GreetingFrames(), 0, 110);
            EFTServerMessage connect = new EFTServerMessage { Message = frames };
            Assert.True(connect.Parse());
            Assert.Equal(EFTServerMessage.EFTServerMessageType.Connect, connect.MessageType);
            // ParseIndex ends just past the connect frame, which is where the hello starts.
            Assert.Equal(63, connect.ParseIndex);

            EFTServerMessage hello = new EFTServerMessage { Message = new MessageData(frames, 63) };
            Assert.True(hello.Parse());
            Assert.Equal(EFTServerMessage.EFTServerMessageType.Hello, hello.MessageType);
            Assert.Equal(47, hello.ParseIndex);

            // With either frame cut one byte short, Parse reports failure.
            Assert.False(new EFTServerMessage { Message = new MessageData(frames, 0, 62) }.Parse());
            Assert.False(new EFTServerMessage { Message = new MessageData(frames, 63, 46) }.Parse());
            MessageData stats = new MessageData(frames, 63);
            // Changing only the type byte gives the Statistics type, but the hello-sized data does
            // not parse, so the type is known before the rest of the frame is rejected.
            stats.Set((byte)'H', 2);
            EFTServerMessage statistics = new EFTServerMessage { Message = stats };
            Assert.False(statistics.Parse());
            Assert.Equal(EFTServerMessage.EFTServerMessageType.Statistics, statistics.MessageType);
        }

        [Fact]
        public void ALinkSplitsConcatenatedFramesAndAnswersTheHello()
        {
            byte[] frames = GreetingFrames();
            RecordingLink link = new RecordingLink();
            // Both frames arrive in one string; the link must split them and answer the hello by
            // itself.
            EFTServerMessage[] messages = link.Process(Utils.Encode(frames, frames.Length));
            Assert.Equal(new[] { EFTServerMessage.EFTServerMessageType.Connect, EFTServerMessage.EFTServerMessageType.Hello },
                new[] { messages[0].MessageType, messages[1].MessageType });
            Assert.Equal(2, messages.Length);
            EFTServerMessage reply = Assert.Single(link.HelloReplies);
            Assert.Equal((byte)'7', reply.Message.RawData[2]);
            // Offset 7 skips the 6-byte header and the body's leading space to reach the stream
            // ID.
            Assert.Equal("PCEFTPOS", reply.Message.ToString(7, 8));
            // Empty input yields null, not an empty array.
            Assert.Null(link.Process(""));

            // A link management reply is stepped over whole, and a lone trailing byte ends the loop.
            byte[] more = new byte[63 + 47 + 47 + 1];
            Array.Copy(frames, more, 110);
            Array.Copy(frames, 63, more, 110, 47);
            // Turns the first hello into a link management reply ('5'), so the frames become
            // connect, link management, hello, then the single byte at index 157.
            more[63 + 2] = (byte)'5';
            more[157] = 0x01;
            // Runs on a task with a 5-second wait, so a loop that never ends on the trailing byte
            // fails the test instead of hanging it.
            System.Threading.Tasks.Task<EFTServerMessage[]> split = System.Threading.Tasks.Task.Run(() => link.Process(Utils.Encode(more, more.Length)));
            Assert.True(split.Wait(5000));
            Assert.Equal(new[] { EFTServerMessage.EFTServerMessageType.Connect, EFTServerMessage.EFTServerMessageType.Hello },
                split.Result.Select(m => m.MessageType).ToArray());
            // One reply from each Process call, so the altered frame got none.
            Assert.Equal(2, link.HelloReplies.Count);
        }
    }
}
