/*
 * Builds and reads framed EFT server messages held in a MessageData buffer. A Build_ method sets
 * the host ID, client ID and request kind. Build then sends it to a per-type builder, which fixes
 * the host ID and license key fields and passes a payload to BuildEFTServerMessage. That method
 * lays out a 6-byte header and a body, then writes in the length and the CRC. Parse works the
 * other way, on whatever buffer the Message property holds: it fills a typed EFTSRVMsg object for
 * connect and hello frames and leaves ParseIndex at the number of bytes the frame used. StreamID
 * has to be set before any Build_ call.
 */
using System;

namespace DrameNo.EFTServer
{
	/// <summary>
	/// EFT Server Messages.
	/// </summary>
	public class EFTServerMessage
	{
		private const short DEFAULT_RESPONSE_TIMEOUT_MSECS	= 10000; // 10 seconds
		private const short DEFAULT_PACKET_TIMEOUT_MSECS	= 5000;  // 5 seconds

		private const short HOST_ID_LEN 				= 16;
		private const short STREAM_ID_LEN 				= 8;
		private const short CLIENT_ID_LEN 				= 1;
		private const short MSG_TYPE_LEN 				= 1;
		/// <summary>
		/// Header bytes: 0-1 are the total frame length, 2 is the message type, 3 is a space, and
		/// 4-5 are the CRC of the body, with each 16-bit value written low byte first.
		/// </summary>
		private const short MSG_HEADER_LEN 				= 6;
		private const short LICENSE_KEY_LEN 			= 16;
		private const short LINK_COMMAND_LEN 			= 1;

		/// <summary>
		/// Sixteen spaces, put in place of the license key by every builder except
		/// BuildAS2805Message.
		/// </summary>
		private const string BLANK_LICENSE_KEY 			= "                ";

		/// <summary>
		/// Request and response codes share a value for AS2805 ('2') and statistics ('H'), so Parse
		/// cannot tell the direction of those frames.
		/// </summary>
		private const char MSGTYPE_LINK_MANAGEMENT_REQU = '1';
		private const char MSGTYPE_LINK_MANAGEMENT_RESP = '5';
		private const char MSGTYPE_AS2805_REQU			= '2';
		private const char MSGTYPE_AS2805_RESP 			= '2';
		private const char MSGTYPE_HELLO_REQU 			= '6';
		private const char MSGTYPE_HELLO_RESP 			= '7';
		private const char MSGTYPE_STATS_REQU 			= 'H';
		private const char MSGTYPE_STATS_RESP			= 'H';
		private const char MSGTYPE_CONNECT_REQU			= '8';
		private const char MSGTYPE_CONNECT_RESP			= '9';

		private const char CMDCODE_AS2805_MSG			= 'A';
		private const char CMDCODE_LINK_DIAL			= 'C';
		private const char CMDCODE_LINK_HANG_UP			= 'D';
		private const char CMDCODE_LINK_STATUS			= 'S';

		public enum EFTServerMessageType
		{
			LinkManagement,
			AS2805,
			Hello,
			Statistics,
			Connect
		}

		private EFTServerMessageType messageType;

		private string streamID;
		private char clientID;
		private string hostID;
		private string licenseKey;
		private MessageData message;

		private ConnectRequestType connectRequest;

		private EFTSRVMsgBase eftServerMessage;
		/// <summary>
		/// Offset into Message reached by the last Parse; afterwards it is the number of bytes that
		/// frame used.
		/// </summary>
		private int parseIndex;



		private System.Version eftServerVersion;
		public enum ConnectRequestType
		{
			Dial,
			Hangup,
			Status,
			
		}
		public EFTServerMessage()
		{
			// Every builder except BuildAS2805Message overwrites this with BLANK_LICENSE_KEY.
			licenseKey = "LICENSE_KEY_HERE";
			hostID = "";
			clientID = ' ';
		}
		public void Build_LineDial(string lineName)
		{
			hostID = lineName;
			clientID = '6';
			messageType = EFTServerMessageType.Connect;
			connectRequest = ConnectRequestType.Dial;
			Build("");
		}

		public void Build_LineHangup(string lineName)
		{
			hostID = lineName;
			clientID = '6';
			messageType = EFTServerMessageType.Connect;
			connectRequest = ConnectRequestType.Hangup;
			Build("");

		}

		public void Build_LineStatus(string lineName)
		{
			hostID = lineName;
			clientID = '6';
			messageType = EFTServerMessageType.Connect;
			connectRequest = ConnectRequestType.Status;
			Build("");
		}

		/// <summary>
		/// Sends whatever host and client IDs are current; on a fresh object that is an empty host
		/// ID, padded to 16 spaces, and a space for the client ID.
		/// </summary>
		public void Build_HelloReply()
		{
			messageType = EFTServerMessageType.Hello;
			Build("");
		}

		private void Build(string messageData)
		{
			switch (messageType)
			{
				case EFTServerMessageType.Connect:
					BuildConnectMessage(messageData);
					break;

				case EFTServerMessageType.Hello:
					BuildHelloMessage();
					break;
      
				case EFTServerMessageType.LinkManagement:
					BuildLinkManagementMessage();
					break;

				case EFTServerMessageType.Statistics:
					BuildStatisticsMessage();
					break;
      
				case EFTServerMessageType.AS2805:
					BuildAS2805Message();
					break;
			}
		}

		/// <summary>
		/// The body is the client ID, stream ID, host ID, license key and payload; the header goes
		/// in first as six zero bytes and is filled in last, once the CRC over the body is known.
		/// The length sum counts fixed widths, so StreamID must be set and the stream and host IDs
		/// must be at most 8 and 16 characters for it to match the bytes appended. Example: a dial
		/// with payload "C" gives datalen 1+16+16+8+1 = 42 and len 48, so byte 0 is 48 and byte 1
		/// is 0.
		/// </summary>
		private void BuildEFTServerMessage(char msgType, string messageData)
		{
			int datalen = messageData.Length + LICENSE_KEY_LEN + HOST_ID_LEN + STREAM_ID_LEN + CLIENT_ID_LEN;

			int len = messageData.Length + LICENSE_KEY_LEN + HOST_ID_LEN + STREAM_ID_LEN + CLIENT_ID_LEN + MSG_HEADER_LEN;

			message = new MessageData(len);
			message.Append((byte)0,MSG_HEADER_LEN);
			message.Append((byte)clientID);
			message.Append(streamID.PadLeft(STREAM_ID_LEN, ' '));
			message.Append(hostID);
			message.Append(licenseKey.PadLeft(LICENSE_KEY_LEN, ' '));
			message.Append(messageData);

			// The CRC covers only the datalen body bytes after the header.
			ushort crc = Utils.GenCRC(message.ToString(MSG_HEADER_LEN,datalen), datalen);

			message.Set((byte)(len % 256), 0);
			message.Set((byte)(len / 256), 1);
			message.Set((byte)msgType, 2);
			message.Set((byte)' ', 3);
			message.Set((byte)(crc % 256), 4);
			message.Set((byte)(crc / 256), 5);
		}


		private void BuildConnectMessage(string messageData)
		{
			// Trim then PadLeft right-aligns the line name in the 16-byte host field; longer names
			// are not cut.
			hostID = hostID.Trim().PadLeft(HOST_ID_LEN, ' ');
			licenseKey = BLANK_LICENSE_KEY;

			switch (connectRequest)
			{
				case ConnectRequestType.Dial:
					// The payload is the single command character; concatenating with "" turns the
					// char into a string.
					messageData = CMDCODE_LINK_DIAL + "";
					break;
				case ConnectRequestType.Hangup:
					messageData = CMDCODE_LINK_HANG_UP + "";
					break;
				case ConnectRequestType.Status:
					messageData = CMDCODE_LINK_STATUS + "";
					break;
			}

			BuildEFTServerMessage(MSGTYPE_CONNECT_REQU, messageData);
		}

		private void BuildHelloMessage()
		{
			hostID = hostID.Trim().PadLeft(HOST_ID_LEN, ' ');
			licenseKey = BLANK_LICENSE_KEY;
			BuildEFTServerMessage(MSGTYPE_HELLO_RESP, "");
		}

		private void BuildLinkManagementMessage()
		{
			hostID = hostID.Trim().PadLeft(HOST_ID_LEN, ' ');
			licenseKey = BLANK_LICENSE_KEY;
			BuildEFTServerMessage(MSGTYPE_LINK_MANAGEMENT_REQU, "");
		}

		private void BuildStatisticsMessage()
		{
			hostID = hostID.Trim().PadLeft(HOST_ID_LEN, ' ');
			licenseKey = BLANK_LICENSE_KEY;
			BuildEFTServerMessage(MSGTYPE_STATS_REQU, "");
		}

		private void BuildAS2805Message()
		{
			// Unlike the other builders, this one left-aligns the host ID, keeps the current
			// license key and sends an empty payload.
			hostID = hostID.Trim().PadRight(HOST_ID_LEN, ' ');
			BuildEFTServerMessage(MSGTYPE_AS2805_REQU, "");
		}

		public bool Parse()
		{
			if (message.Length < 2)
			{
				// A lone trailing byte is used up, so the caller's offset still moves on.
				parseIndex = message.Length;
				return false;
			}

			ushort crc = Utils.GenCRC(message.ToString(3,message.Length-3), message.Length-3);

			// Field reading starts right after the 6-byte header.
			parseIndex = MSG_HEADER_LEN;

			// Any exception, such as from a read past the buffer or a version string that
			// System.Version rejects, is swallowed, and the frame is then skipped by its header
			// length.
			try
			{
				// Only connect and hello frames are read field by field. Link management, AS2805
				// and statistics frames just record their type, and unknown types set nothing,
				// before falling through to the skip below.
				switch ((char)message.RawData[2])
				{
					case MSGTYPE_CONNECT_REQU:
						return ParseConnectMessage();
					case MSGTYPE_HELLO_REQU:
						messageType = EFTServerMessageType.Hello;
						return ParseHelloMessage();
					case MSGTYPE_LINK_MANAGEMENT_RESP:
						messageType = EFTServerMessageType.LinkManagement;
						break;
					case MSGTYPE_AS2805_RESP:
						messageType = EFTServerMessageType.AS2805;
						break;
					case MSGTYPE_STATS_RESP:
						messageType = EFTServerMessageType.Statistics;
						break;
				}
			}
			catch
			{
			}

			// A frame that is not read field by field is stepped over whole, by the length in its
			// header.
			parseIndex = Math.Max(MSG_HEADER_LEN, message.RawData[0] + message.RawData[1] * 256);
			return false;
		}

		private bool ParseConnectMessage()
		{
			// A connect frame needs 63 bytes: 6 header, 1 type, 8 stream ID, 16 host ID, 16
			// license key, 10 version and 6 more. A shorter one returns false with ParseIndex left
			// at 6.
			if (message.Length < 63)
			{
				return false;
			}
			messageType = EFTServerMessageType.Connect;

			// The byte after the header, where BuildEFTServerMessage puts the client ID, is read
			// as MsgType.
			eftServerMessage = new EFTSRVMsgConnectResp()
			{
				MsgType = (char)message.RawData[parseIndex++],
				StreamID = message.ToString(parseIndex, STREAM_ID_LEN),
			};
			parseIndex += STREAM_ID_LEN;

			((EFTSRVMsgConnectResp)eftServerMessage).HostID = message.ToString(parseIndex, HOST_ID_LEN);
			parseIndex += HOST_ID_LEN;

			((EFTSRVMsgConnectResp)eftServerMessage).LicenseKey = message.ToString(parseIndex, LICENSE_KEY_LEN);
			parseIndex += LICENSE_KEY_LEN;

			((EFTSRVMsgConnectResp)eftServerMessage).EFTSRVVersion = message.ToString(parseIndex, 10).TrimEnd(' ');
			parseIndex += 10;

			// Six bytes after the version are stepped over unread, leaving ParseIndex at 63.
			parseIndex += 6;
			// System.Version needs two to four dot-separated numbers, such as "2.1.0"; anything
			// else throws, and Parse then skips the frame by its header length.
			eftServerVersion = new System.Version(((EFTSRVMsgConnectResp)eftServerMessage).EFTSRVVersion);
			return true;
		}

		private bool ParseHelloMessage()
		{
			// A hello frame needs 47 bytes: 6 header, 1 type, 8 stream ID, 16 host ID and 16
			// license key; ParseIndex ends at 47.
			if (message.Length < 47)
			{
				return false;
			}
			messageType = EFTServerMessageType.Hello;

			// The 8-byte stream ID slot is stored as HostIdent.
			eftServerMessage = new EFTSRVMsgHello()
			{
				MsgType = (char)message.RawData[parseIndex++],
				HostIdent = message.ToString(parseIndex, STREAM_ID_LEN),
			};
			parseIndex += STREAM_ID_LEN;

			((EFTSRVMsgHello)eftServerMessage).HostID = message.ToString(parseIndex, HOST_ID_LEN);
			parseIndex += HOST_ID_LEN;

			((EFTSRVMsgHello)eftServerMessage).LicenseKey = message.ToString(parseIndex, LICENSE_KEY_LEN);
			parseIndex += LICENSE_KEY_LEN;

			return true;
		}

		public string StreamID
		{
			get { return streamID; }
			set { streamID = value; }
		}

		public string LicenseKey
		{
			get { return licenseKey; }
			set { licenseKey = value; }
		}

		/// <summary>
		/// Parse reads from whatever buffer is set here and expects one frame to start at offset 0.
		/// </summary>
		public MessageData Message
		{
			get { return message; }
			set { message = value; }
		}

		public EFTServerMessageType MessageType
		{
			get { return messageType; }
			set { messageType = value; }
		}

		public int ParseIndex
		{
			get { return parseIndex; }
		}
	}


}
