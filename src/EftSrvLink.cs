/*
 * Keeps a socket session to a server. Outgoing requests are framed with a six-byte header: a
 * little-endian total length, the message type, a space, and a byte-swapped CRC. Incoming socket
 * chunks are reassembled into whole frames and dispatched by the type byte at offset 2. Each Do...
 * method builds a fixed-width request body and passes it to Send, and each reply is parsed by a
 * Handle... method and raised through a matching public event. The ...Inline methods make this
 * blocking: they clear the shared resultObj, subscribe a private handler, send, and Monitor.Wait
 * on the instance until that handler stores the reply and pulses, or InlineFunctionTimeout runs
 * out. DoCollectAllDetails chains those inline calls into one EFTSRV snapshot, and the server
 * version taken from the connect message picks extended or short request forms; hostID,
 * licenseKey, clientID and resultObj are rewritten per request, so concurrent requests on one
 * instance share them.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Threading;
using System.Timers;
using System.IO;
using DrameNo.Sockets;

namespace DrameNo
{
    //-----------
    public class EftSrvLink
    {
        /// <summary>
        /// Default for InlineFunctionTimeout: how many milliseconds each ...Inline call blocks in
        /// Monitor.Wait for its reply before giving up and returning null.
        /// </summary>
        protected const short DEFAULT_RESPONSE_TIMEOUT_MSECS = 10000;
        /// <summary>
        /// Interval of packetTimeoutTimer: a frame whose length prefix exceeds the characters
        /// received so far is thrown away if its remainder does not arrive within this many
        /// milliseconds.
        /// </summary>
        protected const short DEFAULT_PACKET_TIMEOUT_MSECS = 5000;

        /// <summary>
        /// Widths of the fields that follow the six-byte header. In received frames they sit at
        /// offset 6 (one type character), 7 to 14 (stream ID), 15 to 30 (host ID) and 31 to 46
        /// (license key), so the first body character is always at offset 47.
        /// </summary>
        protected const short HOST_ID_LEN = 16;
        protected const short STREAM_ID_LEN = 8;
        protected const short MSG_TYPE_LEN = 1;
        protected const short LICENSE_KEY_LEN = 16;

        /// <summary>
        /// Width of the leading client character of an outgoing frame; added to the stream, host
        /// and key widths it gives the 41-character prefix that Send places before every body.
        /// </summary>
        protected const short LINK_COMMAND_LEN = 1;

        /// <summary>
        /// Sixteen spaces, matching LICENSE_KEY_LEN; every management, stats and registry request
        /// sends this in place of a key.
        /// </summary>
        protected const string BLANK_LICENSE_KEY = "                ";

        /// <summary>
        /// Command characters sent as the first body character of link-management requests; 'A'
        /// also marks an AS2805 payload in both directions.
        /// </summary>
        protected const char CMDCODE_AS2805_MSG = 'A';
        protected const char CMDCODE_LINK_DIAL = 'C';
        protected const char CMDCODE_LINK_HANG_UP = 'D';
        protected const char CMDCODE_LINK_STATUS = 'S';
        /// <summary>
        /// Message types written into header byte 2 of outgoing frames and switched on at msg[2] of
        /// incoming ones.
        /// </summary>
        protected const char MSGTYPE_LINK_MANAGEMENT_REQU = '1';
        protected const char MSGTYPE_LINK_MANAGEMENT_RESP = '5';
        /// <summary>
        /// Request and response use the same character, so ProcessServerMessage treats every
        /// incoming frame of this type as an AS2805 response.
        /// </summary>
        protected const char MSGTYPE_AS2805_REQU = '2';
        protected const char MSGTYPE_AS2805_RESP = '2';
        protected const char MSGTYPE_HELLO_REQU = '6';
        protected const char MSGTYPE_HELLO_RESP = '7';
        /// <summary>
        /// Stats requests and replies also share one character; the sub-code at offset 47 is what
        /// tells the reply kinds apart.
        /// </summary>
        protected const char MSGTYPE_STATS_REQU = 'H';
        protected const char MSGTYPE_STATS_RESP = 'H';
        protected const char MSGTYPE_CONNECT_REQU = '8';
        protected const char MSGTYPE_CONNECT_RESP = '9';

        /// <summary>
        /// Stats sub-codes, sent as the first body character of a stats request and read back from
        /// offset 47 by HandleStatsMsg to pick a parser.
        /// </summary>
        protected const char CLIENT_SUB_CODE = '0';
        protected const char STATS_SUB_CODE = '1';
        protected const char ROUTES_SUB_CODE = '2';
        protected const char ROUTES_EXTENDED_SUB_CODE = 'Z';
        protected const char LINK_SUB_CODE = '3';
        protected const char LINE_SUB_CODE = '4';
        protected const char LINK_PROPERTIES_SUB_CODE = '5';
        protected const char LINE_PROPERTIES_SUB_CODE = '6';
        protected const char EXCEPTION_LIST_SUB_CODE = '7';
        protected const char EXCEPTION_COUNT_SUB_CODE = '8';

        /// <summary>
        /// Registry sub-codes: '@' carries a read or write command body, '%' is sent alone by
        /// DoRemoteRegistryReload.
        /// </summary>
        protected const char REMOTEREGISTRY_SUB_CODE = '@';
        protected const char REMOTEREGISTRYRELOAD_SUB_CODE = '%';

        protected const char CONFIG_SERVER_PAGE_SUB_CODE = 'a';
        protected const char RESET_STATISTICS_SUB_CODE = 'b';

        protected const char INSERT_ROUTE_SUB_CODE = 'c';
        protected const char DELETE_ROUTE_SUB_CODE = 'd';

        protected const char INSERT_LINK_SUB_CODE = 'e';
        protected const char DELETE_LINK_SUB_CODE = 'f';

        protected const char INSERT_LINE_SUB_CODE = 'g';
        protected const char DELETE_LINE_SUB_CODE = 'h';

        protected const char START_STOP_LINE_SUB_CODE = 'i';
        protected const char STATS_EXTENDED_SUB_CODE = 'j';

        protected const char SETUP_TRACE_SUB_CODE = 'k';
        protected const char HOSTID_STATS_LIST_FOR_IP_LINE_SUB_CODE = 'l';

        /// <summary>
        /// Underlying socket; its events drive every inbound path, and Send writes each complete
        /// frame to it as one string.
        /// </summary>
        protected DrameNo.Sockets.SocketClient clientSck;
        /// <summary>
        /// Characters received but not yet cut into frames; carried over between receive events
        /// only while expectingMoreData is set.
        /// </summary>
        protected string sckRecvBuffer = "";
        /// <summary>
        /// Enabled when a frame is split across reads and disabled when the next chunk arrives; if
        /// it fires first, the partial frame is discarded.
        /// </summary>
        protected System.Timers.Timer packetTimeoutTimer;
        /// <summary>
        /// True when the previous receive ended inside a frame, telling the next receive to append
        /// instead of replacing the buffer.
        /// </summary>
        protected bool expectingMoreData;
        /// <summary>
        /// Last complete frame handed to ProcessServerMessage, header included.
        /// </summary>
        protected string eftsrvRespData = "";
        /// <summary>
        /// Starts as version 0.0, so until a connect message is parsed every version check selects
        /// the short, non-extended requests.
        /// </summary>
        protected System.Version eftServerVersion = new System.Version();
        /// <summary>
        /// Slot shared by inline callers and the private handlers: a caller nulls it before
        /// sending, a handler stores the parsed reply, and the caller casts it after waiting.
        /// </summary>
        protected EFTSRVMsgBase resultObj;

        //*** Events
        public event EventHandler OnConnect;
        /// <summary>
        /// OnConnect, OnConnecting, OnDisconnect and OnTerminate are raised from the socket's
        /// matching events with this instance as sender and a new SocketClientEventArgs;
        /// OnConnectError is raised by Connect itself.
        /// </summary>
        public event EventHandler OnConnecting;
        public event EventHandler OnConnectError;
        public event EventHandler OnDisconnect;
        public event EventHandler OnTerminate;

        /// <summary>
        /// Raised with each raw frame, header included, just before it is parsed.
        /// </summary>
        public event OnSocketRecvEvent OnSocketRecv;
        /// <summary>
        /// Raised after a connect message is parsed; ConnectInline subscribes to it only for the
        /// duration of its wait.
        /// </summary>
        public event OnConnectMessageEvent OnConnectMessage;
        public event OnHelloEvent OnHello;
        public event OnLinkManagementEvent OnLineStatus;
        public event OnStatsGeneralEvent OnStatsGeneral;
        public event OnStatsRouteListEvent OnRouteList;
        public event OnStatsLinkListEvent OnLinkList;
        public event OnStatsLineListEvent OnLineList;
        public event OnStatsClientListEvent OnClientList;
        public event OnStatsLinkPropertiesEvent OnLinkProperties;
        public event OnStatsLinePropertiesEvent OnLineProperties;
        public event OnExceptionCountEvent OnExceptionCount;
        public event OnExceptionListEvent OnExceptionList;

        public event OnAS2805Event OnAS2805Resp;
        public event OnRemoteRegistryEvent OnRemoteRegistry;
        public event OnRemoteRegistryReloadEvent OnRemoteRegistryReload;

        public event OnStatsConfigServerPageEvent OnConfigServerPage;
        public event OnStatsResetStatisticsEvent OnResetStatistics;

        public event OnStatsInsertRouteEvent OnInsertRoute;
        public event OnStatsDeleteRouteEvent OnDeleteRoute;
        public event OnStatsInsertLinkEvent OnInsertLink;
        public event OnStatsDeleteLinkEvent OnDeleteLink;
        public event OnStatsInsertLineEvent OnInsertLine;
        public event OnStatsDeleteLineEvent OnDeleteLine;
        public event OnStatsStartStopLineEvent OnStartStopLine;

        public event OnStatsSetupTraceEvent OnSetupTrace;
        public event OnStatsHostIDListForIPLineEvent OnHostIDListForIPLine;

        //************
        protected int GetEFTSRVMsgLen(string msg)
        {
            // Reads the little-endian 16-bit total frame length from the first two characters,
            // each cut to a byte: characters 0x30 and 0x00 give 48, 0x2C and 0x01 give 300. Under
            // two characters yields 0, which the receive loop treats as no usable frame.
            if (msg.Length < 2) return 0;
            byte b1 = (byte)msg[0];
            byte b2 = (byte)msg[1];
            return b1 + (b2 * 256);
        }
        /// <summary>
        /// Parses with invariant culture and NumberStyles.Float, so '.' is the decimal separator
        /// and surrounding spaces are allowed: "  12.50 " gives 12.5, while a blank or non-numeric
        /// field gives defaultValue.
        /// </summary>
        protected double StrToDoubleDef(string s, double defaultValue)
        {
            double result = 0;
            if (!double.TryParse(s, System.Globalization.NumberStyles.Float, System.Globalization.NumberFormatInfo.InvariantInfo, out result))
                result = defaultValue;
            return result;
        }
        /// <summary>
        /// Trims, then parses; any exception, including a blank field, non-digits or a value
        /// outside int range, returns defaultValue. For example " 0042" gives 42 and "    " gives
        /// the default.
        /// </summary>
        protected int StrToIntDef(string s, int defaultValue)
        {
            int result = 0;
            try
            {
                result = int.Parse(s.Trim());
            }
            catch
            {
                result = defaultValue;
            }
            return result;
        }
        /// <summary>
        /// Only the exact strings "0" and "false" count as false; anything else, including a space
        /// or "1", is true.
        /// </summary>
        protected bool StrToBool(string s)
        {
            return s != "0" && s != "false";
        }
        /// <summary>
        /// Appends the characters in order; an empty array gives an empty string.
        /// </summary>
        protected string chrArrToStr(char[] chrArr)
        {
            string msg = "";
            for (int i = 0; i < chrArr.Length; i++)
            {
                msg += chrArr[i];
            }
            return msg;
        }
        //*** Constructor / Destructor
        public EftSrvLink()
        {
            // Every socket event is wired before any Connect call, so no callback can fire before
            // its handler exists.
            clientSck = new DrameNo.Sockets.SocketClient();
            clientSck.KeepConnected = true;
            clientSck.OnConnect += new SocketClient.SocketClientEventHandler(ClientSckConnect);
            clientSck.OnConnecting += new SocketClient.SocketClientEventHandler(ClientSckConnecting);
            clientSck.OnDisconnect += new SocketClient.SocketClientEventHandler(ClientSckDisconnect);
            // Data arrival drives the whole inbound path through ClientSckReceive.
            clientSck.OnDataWaiting += new SocketClient.SocketClientEventHandler(ClientSckReceive);
            clientSck.OnTerminated += new SocketClient.SocketClientEventHandler(ClientSckOnTerminated);
            clientSck.OnSocketFail += new SocketClient.SocketClientEventHandler(ClientSckFail);

            // The timer is created disabled and is only enabled by ClientSckReceive when a frame
            // is split across reads.
            packetTimeoutTimer = new System.Timers.Timer();
            packetTimeoutTimer.Interval = DEFAULT_PACKET_TIMEOUT_MSECS;
            packetTimeoutTimer.Enabled = false;
            packetTimeoutTimer.Elapsed += new ElapsedEventHandler(packetTimeoutTimer_Elapsed);
        }
        /// <summary>
        /// On finalization the socket is disconnected, so a connection that is never closed
        /// explicitly lasts until the instance is collected.
        /// </summary>
        ~EftSrvLink()
        {
            clientSck.Disconnect();
        }
        //*** Properties
        protected string hostID = "";
        /// <summary>
        /// Send trims and re-pads this field to 16 characters in place, left-aligned for most
        /// messages and right-aligned for AS2805 requests, so reading it after a send returns the
        /// padded value.
        /// </summary>
        public string HostID
        {
            get { return hostID; }
            set { hostID = value; }
        }
        /// <summary>
        /// Nearly every request method overwrites this before sending, with sixteen spaces or, for
        /// AS2805, with GetLicenceKey, so a value set here does not survive the next request.
        /// </summary>
        protected string licenseKey = "";
        public string LicenseKey
        {
            get { return licenseKey; }
            set { licenseKey = value; }
        }
        /// <summary>
        /// Caps how many clients DoClientListInline keeps from each page; while 0 it is set from
        /// the first client count passed to that method.
        /// </summary>
        protected int maxClients;
        public int MaxClients
        {
            get { return maxClients; }
            set { maxClients = value; }
        }
        /// <summary>
        /// Sent left-padded with spaces to 8 characters; PadLeft does not truncate, so a longer
        /// value lengthens the frame.
        /// </summary>
        protected string streamID = "";
        public string StreamID
        {
            get { return streamID; }
            set { streamID = value; }
        }
        /// <summary>
        /// First body character of every outgoing frame; the dial, hang-up and status calls set it
        /// to '6' for one send and then restore a space.
        /// </summary>
        protected char clientID = ' ';
        public char ClientID
        {
            get { return clientID; }
            set { clientID = value; }
        }
        /// <summary>
        /// Milliseconds each inline call waits for its reply; passed unchanged to Monitor.Wait.
        /// </summary>
        protected int inlineFunctionTimeout = DEFAULT_RESPONSE_TIMEOUT_MSECS;
        public int InlineFunctionTimeout
        {
            get { return inlineFunctionTimeout; }
            set { inlineFunctionTimeout = value; }
        }
        //*** Event Handlers
        public bool IsConnected()
        {
            // Reports the socket's own connected flag.
            return clientSck.Connected;
        }
        protected void ClientSckConnect(object sender, DrameNo.Sockets.SocketClientEventArgs e)
        {
            if (OnConnect != null)
                OnConnect(this, new SocketClientEventArgs());
        }
        protected void ClientSckConnecting(object sender, DrameNo.Sockets.SocketClientEventArgs e)
        {
            if (OnConnecting != null)
                OnConnecting(this, new SocketClientEventArgs());
        }
        private void ClientSckFail(object sender, DrameNo.Sockets.SocketClientEventArgs e)
        {
            // do nothing
        }
        protected void ClientSckDisconnect(object sender, DrameNo.Sockets.SocketClientEventArgs e)
        {
            if (OnDisconnect != null)
                OnDisconnect(this, new SocketClientEventArgs());
        }
        private void ClientSckOnTerminated(object sender, DrameNo.Sockets.SocketClientEventArgs e)
        {
            if (OnTerminate != null)
                OnTerminate(this, new SocketClientEventArgs());
        }
        protected void ClientSckReceive(object sender, DrameNo.Sockets.SocketClientEventArgs e)
        {
            // Drains the socket into a memory stream and turns the bytes into characters with
            // DirectEncoding.DIRECT, so frames can be measured and sliced by character index.
            MemoryStream stream = new MemoryStream();
            clientSck.Receive(stream);
            string recvData = DirectEncoding.DIRECT.GetString(stream.ToArray());
            // Only an outstanding partial frame is kept: new data is appended to it and the
            // discard timer stopped; otherwise the buffer is replaced by the new data.
            if (expectingMoreData)
            {
                sckRecvBuffer += recvData;
                packetTimeoutTimer.Enabled = false;
            }
            else
                sckRecvBuffer = recvData;
            // Cleared before parsing and set again only if this pass ends inside a frame.
            expectingMoreData = false;

            // Attempt to parse packets
            while (sckRecvBuffer.Length > 0)
            {
                // Cuts off as many whole frames as the buffer holds. Example: a 100-character
                // buffer whose prefix says 48 yields one frame, leaves 52 characters, and their
                // own prefix decides the next step.
                int msgLen = GetEFTSRVMsgLen(sckRecvBuffer);
                // A zero length, or fewer than two characters left, ends parsing; the leftover is
                // not marked partial, so the next receive replaces it.
                if (msgLen <= 0)
                    return;
                else if (msgLen > sckRecvBuffer.Length)
                {
                    // Example: a prefix of 48 with only 30 characters buffered keeps the buffer,
                    // waits for the rest and arms the 5000 ms discard timer.
                    expectingMoreData = true;
                    packetTimeoutTimer.Enabled = true;
                    return;
                }
                // Each frame keeps its six-byte header; the remainder stays in the buffer for the
                // next pass of the loop.
                string msg = sckRecvBuffer.Substring(0, msgLen);
                sckRecvBuffer = sckRecvBuffer.Substring(msgLen);
                // Subscribers see the raw frame before ProcessServerMessage parses it and raises
                // the typed event.
                if (OnSocketRecv != null)
                    OnSocketRecv(this, msg);
                ProcessServerMessage(msg);
            }
        }
        protected void ProcessServerMessage(string msg)
        {
            // Frames shorter than two characters are ignored.
            if (msg.Length < 2)
                return;
            // Stored before the CRC step, so it holds the latest frame even when that frame is
            // then dropped.
            eftsrvRespData = msg;
            if (!CheckCRC(msg.Substring(3)))
                return;
            // Dispatch by header byte 2, the message type; any type not listed is dropped without
            // an event.
            switch (msg[2])
            {
                case MSGTYPE_CONNECT_REQU:
                    // The connect message is parsed first, setting eftServerVersion and raising
                    // OnConnectMessage, and then the reply is sent.
                    HandleConnectMsg(msg);
                    SendConnectReply();
                    return;
                case MSGTYPE_HELLO_REQU:
                    // The reply goes out before parsing, so a hello frame too short for
                    // HandleHelloMsg is still answered.
                    SendHelloResp();
                    HandleHelloMsg(msg);
                    return;
                case MSGTYPE_LINK_MANAGEMENT_RESP:
                    HandleLinkManagementMsg(msg);
                    return;
                case MSGTYPE_AS2805_RESP:
                    HandleAS2805Msg(msg);
                    return;
                case MSGTYPE_STATS_RESP:
                    HandleStatsMsg(msg);
                    return;
                default:
                    return;
            }
        }
        /// <summary>
        /// Returns a fixed string that DoSendAS2805 puts in the license-key field; Send left-pads
        /// it to 16 characters if shorter.
        /// </summary>
        protected string GetLicenceKey()
        {
            return "LICENCE_KEY_HERE";
        }
        /// <summary>
        /// Computes a 16-bit CRC over the first len characters of buf using only each character's
        /// low byte: reflected polynomial 0x8408, start value 0xFFFF, final inversion, then a byte
        /// swap. len must not exceed buf.Length or indexing throws.
        /// </summary>
        public UInt16 GenCRC(string buf, int len)
        {
            UInt16 i, j, smallbuf;
            UInt16 crc = 0xffff;
            // With len 0 no data is processed and the result is the inverted start value, 0.
            if (len == 0)
                return (UInt16)(~crc);
            j = 0;
            do
            {
                i = 0;
                // Each character contributes its low 8 bits, taken least-significant bit first.
                smallbuf = (UInt16)(0xff & buf[j++]);
                while (i < 8)
                {
                    // When the CRC's low bit differs from the data bit, shift right and XOR the
                    // polynomial; otherwise only shift.
                    if (((crc & 1) ^ (smallbuf & 1)) == 1)
                        crc = (UInt16)((crc >> 1) ^ 0x8408);
                    else
                        crc >>= 1;
                    ++i;
                    smallbuf >>= 1;
                }
            } while (--len != 0);
            // After inversion the two bytes swap places: 0x1234 becomes 0x3412, so Send's
            // low-then-high header bytes put 0x12 on the wire before 0x34.
            crc = (UInt16)(~crc);
            smallbuf = crc;
            crc = (UInt16)((crc << 8) | ((smallbuf >> 8) & 0xff));
            return crc;
        }
        protected bool CheckCRC(string data)
        {
            return true;
        }
        protected bool SendConnectReply()
        {
            return true;
        }
        protected bool SendHelloResp()
        {
            // The hello reply has an empty body and a blank key; hostID is re-padded by Send as
            // for any message that is not an AS2805 request.
            licenseKey = BLANK_LICENSE_KEY;
            return Send("", MSGTYPE_HELLO_RESP);
        }
        //****
        protected void packetTimeoutTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Gives up on a partial frame whose remainder did not arrive in time; the next receive
            // starts a fresh buffer.
            packetTimeoutTimer.Enabled = false;
            expectingMoreData = false;
            sckRecvBuffer = "";
        }
        protected bool Send(string msg, char msgType)
        {
            // AS2805 requests carry the host ID right-aligned in 16 characters and all others
            // left-aligned; trimming first keeps repeated sends from piling up padding.
            if (msgType == MSGTYPE_AS2805_REQU)
                this.hostID = this.hostID.Trim().PadLeft(HOST_ID_LEN, ' ');
            else
                this.hostID = this.hostID.Trim().PadRight(HOST_ID_LEN, ' ');
            int msgLen = msg.Length;
            int crc, i;
            // Length handed to GenCRC: body length plus 41. It equals data.Length only while
            // streamID fits in 8 characters and hostID and licenseKey in 16.
            int protLen = msgLen + LINK_COMMAND_LEN + STREAM_ID_LEN + HOST_ID_LEN + LICENSE_KEY_LEN;
            string data;
            // Frame body in wire order: client character, stream ID, host ID, license key, request
            // body.
            data = clientID + streamID.PadLeft(STREAM_ID_LEN, ' ') + hostID + licenseKey.PadLeft(LICENSE_KEY_LEN, ' ') + msg;
            crc = GenCRC(data, protLen);
            // The total length counts the six header bytes. Example: a one-character stats body
            // makes data 42 characters, so the length is 48, sent as 48 then 0.
            int actualMsgLen = data.Length + 6;
            byte[] hdrBytes = new byte[6];
            hdrBytes[0] = (byte)(actualMsgLen % 256);
            hdrBytes[1] = (byte)(actualMsgLen / 256);
            // Header byte 2 is the message type and byte 3 a space (32); bytes 4 and 5 take the
            // already-swapped CRC low byte then high byte.
            hdrBytes[2] = (byte)msgType;
            hdrBytes[3] = 32;
            hdrBytes[4] = (byte)(crc % 256);
            hdrBytes[5] = (byte)(crc / 256);
            // The header bytes are turned into characters with the same encoding used on receive,
            // so the whole frame goes out as one string.
            data = DirectEncoding.DIRECT.GetString(hdrBytes) + data;
            return clientSck.Send(data);
        }
        //****
        protected bool HandleConnectMsg(string data)
        {
            // Parses a connect message: the common 47-character prefix, then a 10-character
            // version at offset 47. Frames under 62 characters are ignored and raise no event.
            EFTSRVMsgConnectResp resp = new EFTSRVMsgConnectResp();
            if (data.Length < 62)
                return false;
            // Offsets 0 to 5 hold the header, so every parser starts at 6.
            int index = 6;
            resp.MsgType = data.Substring(index, MSG_TYPE_LEN)[0];
            index += MSG_TYPE_LEN;
            resp.StreamID = data.Substring(index, STREAM_ID_LEN);
            index += STREAM_ID_LEN;
            resp.HostID = data.Substring(index, HOST_ID_LEN);
            index += HOST_ID_LEN;
            resp.LicenseKey = data.Substring(index, LICENSE_KEY_LEN);
            index += LICENSE_KEY_LEN;
            // Trailing spaces are removed before parsing; System.Version throws on a malformed
            // string, which ends handling of this frame before OnConnectMessage fires.
            resp.EFTSRVVersion = data.Substring(index, 10).TrimEnd(' ');
            index += 10;
            // Set the client EFTServer Version for use to determine message support (and also
            // send it to the subscriber via OnConnectMessage)
            eftServerVersion = new System.Version(resp.EFTSRVVersion);
            if (OnConnectMessage != null)
                OnConnectMessage(this, resp);
            return true;
        }
        protected bool HandleHelloMsg(string data)
        {
            // Only the 8 characters at offset 6 are kept; frames under 47 characters are ignored.
            EFTSRVMsgHello resp = new EFTSRVMsgHello();
            if (data.Length < 47)
                return false;
            int index = 6;
            resp.HostIdent = data.Substring(index, 8);
            index += 8;
            if (OnHello != null)
                OnHello(this, resp);
            return true;
        }
        protected bool HandleLinkManagementMsg(string data)
        {
            // Parses a link-management reply: the common prefix, then status characters, a ready
            // flag and a 10-character text. Frames under 60 characters are ignored.
            EFTSRVMsgLinkManagement resp = new EFTSRVMsgLinkManagement();
            if (data.Length < 60)
                return false;
            int index = 6;
            resp.MsgType = data.Substring(index, MSG_TYPE_LEN)[0];
            index += MSG_TYPE_LEN;
            resp.StreamID = data.Substring(index, STREAM_ID_LEN);
            index += STREAM_ID_LEN;
            resp.HostID = data.Substring(index, HOST_ID_LEN);
            index += HOST_ID_LEN;
            resp.LicenseKey = data.Substring(index, LICENSE_KEY_LEN);
            index += LICENSE_KEY_LEN;
            resp.ResponseCode = data.Substring(index, 3);
            // Status characters become enum values through whatever TypeConverter is registered
            // for each enum type.
            resp.LinkStatus = (LinkStatusEnum)TypeDescriptor.GetConverter(typeof(LinkStatusEnum)).ConvertFrom(data.Substring(index, 1)[0]);
            index += 1;
            resp.InterfaceStatus = (InterfaceStatusEnum)TypeDescriptor.GetConverter(typeof(InterfaceStatusEnum)).ConvertFrom(data.Substring(index, 1)[0]);
            index += 1;
            // Ready is true for any character except '0', following StrToBool.
            resp.ReadyFlag = StrToBool(data.Substring(index, 1));
            index += 1;
            resp.ResponseText = data.Substring(index, 10);
            index += 10;
            if (OnLineStatus != null)
                OnLineStatus(this, resp);
            return true;
        }
        protected bool HandleAS2805Msg(string data)
        {
            // Parses an AS2805 response; frames under 49 characters are ignored.
            EFTSRVMsgAS2805 resp = new EFTSRVMsgAS2805();
            if (data.Length < 49)
                return false;
            int index = 6;
            resp.MsgType = data.Substring(index, MSG_TYPE_LEN)[0];
            index += MSG_TYPE_LEN;
            resp.StreamID = data.Substring(index, STREAM_ID_LEN);
            index += STREAM_ID_LEN;
            resp.HostID = data.Substring(index, HOST_ID_LEN);
            index += HOST_ID_LEN;
            resp.LicenseKey = data.Substring(index, LICENSE_KEY_LEN);
            index += LICENSE_KEY_LEN;
            // Only when offset 47 holds 'A' is everything after it copied out as raw bytes;
            // otherwise AS2805Msg stays as constructed, and the event is raised either way.
            if (data[index] == CMDCODE_AS2805_MSG)
            {
                index += 1;
                resp.AS2805Msg = DirectEncoding.DIRECT.GetBytes(data.Substring(index, data.Length - index));
            }
            if (OnAS2805Resp != null)
                OnAS2805Resp(this, resp);
            return true;
        }
        protected bool HandleStatsMsg(string data)
        {
            bool r = false;
            // At least 48 characters are needed so the sub-code at offset 47 exists.
            if (data.Length < 48)
                return false;
            // The sub-code selects the parser; a sub-code not listed leaves r false and raises no
            // event.
            switch (data[47])
            {
                case STATS_SUB_CODE:
                    r = HandleStatsGeneralMsg(data, false);
                    break;
                case STATS_EXTENDED_SUB_CODE:
                    r = HandleStatsGeneralMsg(data, true);
                    break;
                case ROUTES_SUB_CODE:
                    r = HandleStatsRouteListMsg(data, false);
                    break;
                case ROUTES_EXTENDED_SUB_CODE:
                    r = HandleStatsRouteListMsg(data, true);
                    break;
                case LINK_SUB_CODE:
                    r = HandleStatsLinkListMsg(data);
                    break;
                case LINE_SUB_CODE:
                    r = HandleStatsLineListMsg(data);
                    break;
                case CLIENT_SUB_CODE:
                    r = HandleStatsClientListMsg(data);
                    break;
                case LINK_PROPERTIES_SUB_CODE:
                    r = HandleStatsLinkPropertiesMsg(data);
                    break;
                case LINE_PROPERTIES_SUB_CODE:
                    r = HandleStatsLinePropertiesMsg(data);
                    break;
                case EXCEPTION_COUNT_SUB_CODE:
                    r = HandleExceptionCountMsg(data);
                    break;
                case EXCEPTION_LIST_SUB_CODE:
                    r = HandleExceptionListMsg(data);
                    break;
                case REMOTEREGISTRY_SUB_CODE:
                    r = HandleStatsRemoteRegistryMsg(data);
                    break;
                case REMOTEREGISTRYRELOAD_SUB_CODE:
                    r = HandleStatsRemoteRegistryReloadMsg(data);
                    break;
                case CONFIG_SERVER_PAGE_SUB_CODE:
                    r = HandleStatsConfigServerPageMsg(data);
                    break;
                case RESET_STATISTICS_SUB_CODE:
                    r = HandleStatsResetStatisticsMsg(data);
                    break;
                case INSERT_ROUTE_SUB_CODE:
                    r = HandleStatsInsertRouteMsg(data);
                    break;
                case DELETE_ROUTE_SUB_CODE:
                    r = HandleStatsDeleteRouteMsg(data);
                    break;
                case INSERT_LINK_SUB_CODE:
                    r = HandleStatsInsertLinkMsg(data);
                    break;
                case DELETE_LINK_SUB_CODE:
                    r = HandleStatsDeleteLinkMsg(data);
                    break;
                case INSERT_LINE_SUB_CODE:
                    r = HandleStatsInsertLineMsg(data);
                    break;
                case DELETE_LINE_SUB_CODE:
                    r = HandleStatsDeleteLineMsg(data);
                    break;
                case START_STOP_LINE_SUB_CODE:
                    r = HandleStatsStartStopLineMsg(data);
                    break;
                case SETUP_TRACE_SUB_CODE:
                    r = HandleStatsSetupTraceMsg(data);
                    break;
                case HOSTID_STATS_LIST_FOR_IP_LINE_SUB_CODE:
                    r = HandleStatsHostIDListForIPLineMsg(data);
                    break;
            }
            return r;
        }
        protected bool HandleStatsGeneralMsg(string data, bool extendedStats)
        {
            // From offset 48: 8-character rates, 4- and 8-character counters and a 20-character
            // start time; the extended form adds 242 further characters of server, trace and
            // exception-log settings.
            EFTSRVMsgStatsGeneral resp = new EFTSRVMsgStatsGeneral();
            if (data.Length < 151)
                return false;
            int index = 6;
            resp.MsgType = data.Substring(index, MSG_TYPE_LEN)[0];
            index += MSG_TYPE_LEN;
            resp.StreamID = data.Substring(index, STREAM_ID_LEN);
            index += STREAM_ID_LEN;
            resp.HostID = data.Substring(index, HOST_ID_LEN);
            index += HOST_ID_LEN;
            resp.LicenseKey = data.Substring(index, LICENSE_KEY_LEN);
            index += LICENSE_KEY_LEN;
            // Skips the sub-code character at offset 47; the other stats parsers do the same
            // before their own fields.
            index += 1;
            // Numeric fields fall back to 0 when blank or unparsable instead of failing the whole
            // message.
            resp.Stats.TxnRateCurrent = StrToDoubleDef(data.Substring(index, 8), 0);
            index += 8;
            resp.Stats.TxnRateAverage = StrToDoubleDef(data.Substring(index, 8), 0);
            index += 8;
            resp.Stats.TxnRatePeak = StrToDoubleDef(data.Substring(index, 8), 0);
            index += 8;
            resp.Stats.NumOfClients = StrToIntDef(data.Substring(index, 4), 0);
            index += 4;
            resp.Stats.NumOfClientsPeak = StrToIntDef(data.Substring(index, 4), 0);
            index += 4;
            resp.Stats.TotalTxnTx = StrToIntDef(data.Substring(index, 8), 0);
            index += 8;
            resp.Stats.TotalTxnRx = StrToIntDef(data.Substring(index, 8), 0);
            index += 8;
            resp.Stats.DiscardedTxnOnTx = StrToIntDef(data.Substring(index, 8), 0);
            index += 8;
            resp.Stats.DiscardedTxnOnRx = StrToIntDef(data.Substring(index, 8), 0);
            index += 8;
            resp.Stats.NumOfTxnQueued = StrToIntDef(data.Substring(index, 4), 0);
            index += 4;
            resp.Stats.NumOfTxnQueuedMax = StrToIntDef(data.Substring(index, 4), 0);
            index += 4;
            resp.Stats.NumOfRoutes = StrToIntDef(data.Substring(index, 4), 0);
            index += 4;
            resp.Stats.NumOfLinks = StrToIntDef(data.Substring(index, 4), 0);
            index += 4;
            resp.Stats.NumOfLines = StrToIntDef(data.Substring(index, 4), 0);
            index += 4;
            // DateTime.Parse uses the current culture; a start time that cannot be cut out or
            // parsed becomes the local current time.
            try
            {
                string s = data.Substring(index, 20);
                index += 20;
                resp.Stats.StartTime = DateTime.Parse(s);
            }
            catch
            {
                resp.Stats.StartTime = DateTime.Now;
            }
            // Extended fields follow the start time only when the extended sub-code was received.
            if (extendedStats)
            {
                // A blank or malformed version field makes System.Version throw.
                resp.Stats.EftServerVersion = new System.Version(data.Substring(index, 16).Trim());
                index += 16;
                resp.Stats.CopyrightInfo = data.Substring(index, 40).Trim();
                index += 40;
                resp.Stats.ServerIPAddress = data.Substring(index, 20).Trim();
                index += 20;
                resp.Stats.ServerIPPort = data.Substring(index, 6).Trim();
                index += 6;
                resp.Stats.ServerIdent = data.Substring(index, 16).Trim();
                index += 16;
                resp.Stats.ServerPassword = data.Substring(index, 16).Trim();
                index += 16;
                resp.Stats.ServerIPAddressCurrent = data.Substring(index, 20).Trim();
                index += 20;
                // Kept as the raw character, without conversion.
                resp.Stats.TaskBarIconStatus = data[index];
                index += 1;
                resp.Stats.TraceOptionRouting = StrToBool(data.Substring(index, 1));
                index += 1;
                resp.Stats.TraceOptionServer = StrToBool(data.Substring(index, 1));
                index += 1;
                resp.Stats.TraceOptionSocket = StrToBool(data.Substring(index, 1));
                index += 1;
                resp.Stats.TraceOptionInterface = StrToBool(data.Substring(index, 1));
                index += 1;
                resp.Stats.TraceOptionClients = StrToBool(data.Substring(index, 1));
                index += 1;
                resp.Stats.TraceOptionX25 = StrToBool(data.Substring(index, 1));
                index += 1;
                resp.Stats.TraceOptionAppendMode = StrToBool(data.Substring(index, 1));
                index += 1;
                resp.Stats.TraceOptionSaveTraceFiles = StrToBool(data.Substring(index, 1));
                index += 1;
                // Trace size and exception-log size are 9-digit fields, the same widths
                // DoSetupTrace writes.
                resp.Stats.TraceSizeLimit = StrToIntDef(data.Substring(index, 9), 0);
                index += 9;
                resp.Stats.TraceFilename = data.Substring(index, 40).Trim();
                index += 40;
                resp.Stats.ExceptionLogEnabled = StrToBool(data.Substring(index, 1));
                index += 1;
                resp.Stats.ExceptionLogName = data.Substring(index, 40).Trim();
                index += 40;
                resp.Stats.ExceptionLogSize = StrToIntDef(data.Substring(index, 9), 0);
                index += 9;
            }
            if (OnStatsGeneral != null)
                OnStatsGeneral(this, resp);
            return true;
        }
        protected bool HandleStatsRouteListMsg(string data, bool extendedRouteList)
        {
            // Parses a route list: a 4-digit count at offset 48, then fixed-width records from
            // offset 52.
            EFTSRVMsgStatsRouteList resp = new EFTSRVMsgStatsRouteList();
            if (data.Length < 52)
                return false;
            int index = 6;
            resp.MsgType = data.Substring(index, MSG_TYPE_LEN)[0];
            index += MSG_TYPE_LEN;
            resp.StreamID = data.Substring(index, STREAM_ID_LEN);
            index += STREAM_ID_LEN;
            resp.HostID = data.Substring(index, HOST_ID_LEN);
            index += HOST_ID_LEN;
            resp.LicenseKey = data.Substring(index, LICENSE_KEY_LEN);
            index += LICENSE_KEY_LEN;
            index += 1;
            int numOfRoutes = StrToIntDef(data.Substring(index, 4), 0);
            index += 4;
            if (extendedRouteList)
            {
                // A count of 0 reads no records; otherwise records are read for as long as a
                // complete record still fits in the frame.
                for (int i = 0; i < numOfRoutes && index < data.Length; )
                {
                    // Extended record is 75 characters: name 20, client ID 8, host ID 8, NII 3,
                    // SHA override 16, link name 20.
                    if (data.Length < index + 75)
                        break;
                    EFTSRVRoute route = new EFTSRVRoute();
                    route.RouteName = data.Substring(index, 20).Trim();
                    index += 20;
                    route.RouteClientID = data.Substring(index, 8);
                    index += 8;
                    route.RouteHostID = data.Substring(index, 8);
                    index += 8;
                    // A blank or non-numeric NII becomes -1, the value DoInsertRoute turns back
                    // into three spaces.
                    route.RouteNII = StrToIntDef(data.Substring(index, 3), -1);
                    index += 3;
                    route.RouteSHAOverride = data.Substring(index, 16);
                    index += 16;
                    route.RouteLinkName = data.Substring(index, 20).Trim();
                    index += 20;
                    resp.Routes.Add(route);
                }
            }
            else
            {
                for (int i = 0; i < numOfRoutes && index < data.Length; )
                {
                    // Short record is 52 characters: name 20, client ID 8, a 4-character host ID,
                    // link name 20.
                    if (data.Length < index + 52)
                        break;
                    EFTSRVRoute route = new EFTSRVRoute();
                    route.RouteName = data.Substring(index, 20).Trim();
                    index += 20;
                    route.RouteClientID = data.Substring(index, 8);
                    index += 8;
                    route.RouteHostID = data.Substring(index, 4);
                    index += 4;
                    route.RouteLinkName = data.Substring(index, 20).Trim();
                    index += 20;
                    resp.Routes.Add(route);
                }
            }
            if (OnRouteList != null)
                OnRouteList(this, resp);
            return false;
        }
        protected bool HandleStatsLinkListMsg(string data)
        {
            // Parses a link list: a count at 48, then 67-character records of name 20, status 20
            // and one 27-character line field.
            EFTSRVMsgStatsLinkList resp = new EFTSRVMsgStatsLinkList();
            if (data.Length < 52)
                return false;
            int index = 6;
            resp.MsgType = data.Substring(index, MSG_TYPE_LEN)[0];
            index += MSG_TYPE_LEN;
            resp.StreamID = data.Substring(index, STREAM_ID_LEN);
            index += STREAM_ID_LEN;
            resp.HostID = data.Substring(index, HOST_ID_LEN);
            index += HOST_ID_LEN;
            resp.LicenseKey = data.Substring(index, LICENSE_KEY_LEN);
            index += LICENSE_KEY_LEN;
            index += 1;
            int numOfLinks = StrToIntDef(data.Substring(index, 4), 0);
            index += 4;
            // Same reading rule as the route list: nothing for a zero count, otherwise whole
            // records while they fit.
            for (int i = 0; i < numOfLinks && index < data.Length; )
            {
                if (data.Length < index + 67)
                    break;
                EFTSRVLink link = new EFTSRVLink();
                link.LinkName = data.Substring(index, 20).Trim();
                index += 20;
                // Status text is trimmed before conversion, unlike the line parsers, which convert
                // the padded 20 characters.
                link.LinkStatus = (LinkStatusEnum)TypeDescriptor.GetConverter(typeof(LinkStatusEnum)).ConvertFrom(data.Substring(index, 20).Trim());
                index += 20;
                // Each record adds exactly one line entry, built from the trimmed 27-character
                // field.
                link.LinkLines.Add(new DrameNo.EFTSRVLink.EFTSRVLinkLines(data.Substring(index, 27).Trim()));
                index += 27;
                resp.Links.Add(link);
            }
            if (OnLinkList != null)
                OnLinkList(this, resp);
            return false;
        }
        protected bool HandleStatsLineListMsg(string data)
        {
            // Parses a line list: a count at 48, then 62-character records of name 20, type 20,
            // priority 2, status 20.
            EFTSRVMsgStatsLineList resp = new EFTSRVMsgStatsLineList();
            if (data.Length < 52)
                return false;
            int index = 6;
            resp.MsgType = data.Substring(index, MSG_TYPE_LEN)[0];
            index += MSG_TYPE_LEN;
            resp.StreamID = data.Substring(index, STREAM_ID_LEN);
            index += STREAM_ID_LEN;
            resp.HostID = data.Substring(index, HOST_ID_LEN);
            index += HOST_ID_LEN;
            resp.LicenseKey = data.Substring(index, LICENSE_KEY_LEN);
            index += LICENSE_KEY_LEN;
            index += 1;
            int numOfLines = StrToIntDef(data.Substring(index, 4), 0);
            index += 4;
            for (int i = 0; i < numOfLines && index < data.Length; )
            {
                if (data.Length < index + 62)
                    break;
                EFTSRVLine line = new EFTSRVLine();
                line.LineName = data.Substring(index, 20).Trim();
                index += 20;
                // Type and status are converted from their untrimmed 20-character fields, trailing
                // spaces included.
                line.LineType = (LineTypeEnum)TypeDescriptor.GetConverter(typeof(LineTypeEnum)).ConvertFrom(data.Substring(index, 20));
                index += 20;
                line.LinePriority = StrToIntDef(data.Substring(index, 2), 0);
                index += 2;
                line.LineStatus = (LineStatusEnum)TypeDescriptor.GetConverter(typeof(LineStatusEnum)).ConvertFrom(data.Substring(index, 20));
                index += 20;
                resp.Lines.Add(line);
            }
            if (OnLineList != null)
                OnLineList(this, resp);
            return false;
        }
        protected bool HandleStatsClientListMsg(string data)
        {
            // Parses one client page: a count at 48, then records of client ID 8, status 12,
            // address 20, and TX and RX counts of 8 each.
            EFTSRVMsgStatsClientList resp = new EFTSRVMsgStatsClientList();
            if (data.Length < 52)
                return false;
            int index = 6;
            resp.MsgType = data.Substring(index, MSG_TYPE_LEN)[0];
            index += MSG_TYPE_LEN;
            resp.StreamID = data.Substring(index, STREAM_ID_LEN);
            index += STREAM_ID_LEN;
            resp.HostID = data.Substring(index, HOST_ID_LEN);
            index += HOST_ID_LEN;
            resp.LicenseKey = data.Substring(index, LICENSE_KEY_LEN);
            index += LICENSE_KEY_LEN;
            index += 1;
            int numOfClients = StrToIntDef(data.Substring(index, 4), 0);
            index += 4;
            for (int i = 0; i < numOfClients && index < data.Length; )
            {
                if (data.Length < index + 52)
                    break;
                EFTSRVClient client = new EFTSRVClient();
                client.ClientID = data.Substring(index, 8);
                index += 8;
                client.ClientStatus = data.Substring(index, 12).Trim();
                index += 12;
                client.ClientAddress = data.Substring(index, 20).Trim();
                index += 20;
                client.ClientTXCount = StrToIntDef(data.Substring(index, 8), 0);
                index += 8;
                client.ClientRXCount = StrToIntDef(data.Substring(index, 8), 0);
                index += 8;
                resp.Clients.Add(client);
            }
            if (OnClientList != null)
                OnClientList(this, resp);
            return false;
        }
        protected bool HandleStatsLinkPropertiesMsg(string data)
        {
            // Parses link properties: a success character, name 20, status 20, a 4-digit line
            // count and 20-character line names. Frames under 93 characters are ignored.
            EFTSRVMsgStatsLinkProperties resp = new EFTSRVMsgStatsLinkProperties();
            if (data.Length < 93)
                return false;
            int index = 6;
            resp.MsgType = data.Substring(index, MSG_TYPE_LEN)[0];
            index += MSG_TYPE_LEN;
            resp.StreamID = data.Substring(index, STREAM_ID_LEN);
            index += STREAM_ID_LEN;
            resp.HostID = data.Substring(index, HOST_ID_LEN);
            index += HOST_ID_LEN;
            resp.LicenseKey = data.Substring(index, LICENSE_KEY_LEN);
            index += LICENSE_KEY_LEN;
            index += 1;
            resp.Link.LinkSuccess = data.Substring(index, 1)[0] != 0;
            index += 1;
            resp.Link.LinkName = data.Substring(index, 20).Trim();
            index += 20;
            resp.Link.LinkStatus = (LinkStatusEnum)TypeDescriptor.GetConverter(typeof(LinkStatusEnum)).ConvertFrom(data.Substring(index, 20).Trim());
            index += 20;
            // Line names follow the count; none are read for a zero count, otherwise 20-character
            // names are read while they fit.
            int numOfLines = StrToIntDef(data.Substring(index, 4), 0);
            index += 4;
            for (int i = 0; i < numOfLines && index < data.Length; )
            {
                if (data.Length < index + 20)
                    break;
                resp.Link.LinkLines.Add(new DrameNo.EFTSRVLink.EFTSRVLinkLines(data.Substring(index, 20).Trim()));
                index += 20;
            }
            if (OnLinkProperties != null)
                OnLinkProperties(this, resp);
            return false;
        }
        protected bool HandleStatsLinePropertiesMsg(string data)
        {
            // Parses one line's properties; frames under 290 characters are ignored, and the
            // trailing block is read only from 392 characters up.
            EFTSRVMsgStatsLineProperties resp = new EFTSRVMsgStatsLineProperties();
            if (data.Length < 290)
                return false;
            int index = 6;
            resp.MsgType = data.Substring(index, MSG_TYPE_LEN)[0];
            index += MSG_TYPE_LEN;
            resp.StreamID = data.Substring(index, STREAM_ID_LEN);
            index += STREAM_ID_LEN;
            resp.HostID = data.Substring(index, HOST_ID_LEN);
            index += HOST_ID_LEN;
            resp.LicenseKey = data.Substring(index, LICENSE_KEY_LEN);
            index += LICENSE_KEY_LEN;
            index += 1;
            // The success flag comes before the name and is read with StrToBool.
            resp.Line.LineSuccess = StrToBool(data.Substring(index, 1));
            index += 1;
            resp.Line.LineName = data.Substring(index, 20).Trim();
            index += 20;
            resp.Line.LineType = (LineTypeEnum)TypeDescriptor.GetConverter(typeof(LineTypeEnum)).ConvertFrom(data.Substring(index, 20));
            index += 20;
            resp.Line.LineStatus = (LineStatusEnum)TypeDescriptor.GetConverter(typeof(LineStatusEnum)).ConvertFrom(data.Substring(index, 20));
            index += 20;
            resp.Line.LinePriority = StrToIntDef(data.Substring(index, 2), 0);
            index += 2;
            resp.Line.LineEnabled = StrToBool(data.Substring(index, 1));
            index += 1;
            resp.Line.LinePhoneNumber = data.Substring(index, 20).Trim();
            index += 20;
            resp.Line.LineCOMPort = data.Substring(index, 6);
            index += 6;
            resp.Line.LineHangupFlag = StrToBool(data.Substring(index, 1));
            index += 1;
            resp.Line.LineQuickConnectFlag = StrToBool(data.Substring(index, 1));
            index += 1;
            resp.Line.LineBlindDialFlag = StrToBool(data.Substring(index, 1));
            index += 1;
            resp.Line.LineLeasedLineFlag = StrToBool(data.Substring(index, 1));
            index += 1;
            resp.Line.LineNACSignonFlag = StrToBool(data.Substring(index, 1));
            index += 1;
            resp.Line.LineAudibleConnectFlag = StrToBool(data.Substring(index, 1));
            index += 1;
            resp.Line.LineTAPIFlag = StrToBool(data.Substring(index, 1));
            index += 1;
            resp.Line.LineStopRASFlag = StrToBool(data.Substring(index, 1));
            index += 1;
            resp.Line.LineFillPollsNumber = StrToIntDef(data.Substring(index, 3), 0);
            index += 3;
            resp.Line.LinePollAddress = StrToIntDef(data.Substring(index, 3), 0);
            index += 3;
            resp.Line.LineCarrierWaitInterval = StrToIntDef(data.Substring(index, 3), 0);
            index += 3;
            resp.Line.LineTimeout = StrToIntDef(data.Substring(index, 4), 0);
            index += 4;
            // The header type arrives as one digit, parsed to an int (0 when not a digit) and then
            // converted to the enum.
            resp.Line.LineHeaderType = (LineHeaderTypeEnum)TypeDescriptor.GetConverter(typeof(LineHeaderTypeEnum)).ConvertFrom(StrToIntDef(data.Substring(index, 1), 0));
            index += 1;
            resp.Line.LineNII = StrToIntDef(data.Substring(index, 4), 0);
            index += 4;
            resp.Line.LineNIIFromMsg = StrToBool(data.Substring(index, 1));
            index += 1;
            resp.Line.LinePOSAME = data.Substring(index, 12);
            index += 12;
            resp.Line.LineHostAddress = data.Substring(index, 12);
            index += 12;
            resp.Line.LineHostServerAddress = data.Substring(index, 20).Trim();
            index += 20;
            resp.Line.LineHostServerPort = StrToIntDef(data.Substring(index, 4), 0);
            index += 4;
            resp.Line.LineAutoStartFlag = StrToBool(data.Substring(index, 1));
            index += 1;
            resp.Line.LinePVCFlag = StrToBool(data.Substring(index, 1));
            index += 1;
            resp.Line.LineSVCFlag = StrToBool(data.Substring(index, 1));
            index += 1;
            resp.Line.LineX25Host = data.Substring(index, 20).Trim();
            index += 20;
            resp.Line.LineReverseFlag = StrToBool(data.Substring(index, 1));
            index += 1;
            resp.Line.LinePacketSize = StrToIntDef(data.Substring(index, 8), 0);
            index += 8;
            resp.Line.LineIdleTimerFlag = StrToBool(data.Substring(index, 1));
            index += 1;
            resp.Line.LineIdleTime = StrToIntDef(data.Substring(index, 4), 0);
            index += 4;
            resp.Line.LineCUDValue = data.Substring(index, 40);
            index += 40;
            // The later fields are optional: shorter frames leave them as constructed.
            if (data.Length >= 392)
            {
                resp.Line.LineDLLTranslate = StrToBool(data.Substring(index, 1));
                index += 1;
                resp.Line.LineDLLName = data.Substring(index, 40);
                index += 40;
                resp.Line.LineNonEFTSRVMode = StrToIntDef(data.Substring(index, 2), 0);
                index += 2;
                resp.Line.LineNetID = StrToIntDef(data.Substring(index, 2), 0);
                index += 2;
                resp.Line.LineLocalAddress = data.Substring(index, 30);
                index += 30;
                resp.Line.LineAutoRestart = StrToBool(data.Substring(index, 1));
                index += 1;
                resp.Line.LineDialRetries = StrToIntDef(data.Substring(index, 2), 0);
                index += 2;
                resp.Line.LineReflectMode = StrToBool(data.Substring(index, 1));
                index += 1;
                resp.Line.LineENGMode = StrToIntDef(data.Substring(index, 1), 0);
                index += 1;
                resp.Line.LineLineSpeed = StrToIntDef(data.Substring(index, 1), 0);
                index += 1;
                resp.Line.LineNewIPPort = StrToIntDef(data.Substring(index, 6), 0);
                index += 6;
                resp.Line.LineTxCount = StrToIntDef(data.Substring(index, 8), 0);
                index += 8;
                resp.Line.LineRxCount = StrToIntDef(data.Substring(index, 8), 0);
                index += 8;
            }
            if (OnLineProperties != null)
                OnLineProperties(this, resp);
            return false;
        }
        protected bool HandleExceptionCountMsg(string data)
        {
            // Reads a 2-digit exception count at offset 48; frames under 50 characters are
            // ignored.
            EFTSRVMsgExceptionCount resp = new EFTSRVMsgExceptionCount();
            if (data.Length < 50)
                return false;
            int index = 6;
            resp.MsgType = data.Substring(index, MSG_TYPE_LEN)[0];
            index += MSG_TYPE_LEN;
            resp.StreamID = data.Substring(index, STREAM_ID_LEN);
            index += STREAM_ID_LEN;
            resp.HostID = data.Substring(index, HOST_ID_LEN);
            index += HOST_ID_LEN;
            resp.LicenseKey = data.Substring(index, LICENSE_KEY_LEN);
            index += LICENSE_KEY_LEN;
            index += 1;

            resp.ExceptionCount = StrToIntDef(data.Substring(index, 2), 0);
            index += 2;

            if (OnExceptionCount != null)
                OnExceptionCount(this, resp);
            return false;

        }
        protected bool HandleExceptionListMsg(string data)
        {
            // Parses a 2-digit count followed by comma-separated triples of timestamp, name and
            // type.
            EFTSRVMsgExceptionList resp = new EFTSRVMsgExceptionList();
            if (data.Length < 50)
                return false;
            int index = 6;
            resp.MsgType = data.Substring(index, MSG_TYPE_LEN)[0];
            index += MSG_TYPE_LEN;
            resp.StreamID = data.Substring(index, STREAM_ID_LEN);
            index += STREAM_ID_LEN;
            resp.HostID = data.Substring(index, HOST_ID_LEN);
            index += HOST_ID_LEN;
            resp.LicenseKey = data.Substring(index, LICENSE_KEY_LEN);
            index += LICENSE_KEY_LEN;
            index += 1;

            int exceptionCount = StrToIntDef(data.Substring(index, 2), 0);
            index += 2;

            // Everything after the count is split on commas.
            string[] exceptionList = data.Substring(index, data.Length - index).Split(',');
            // Example: a count of 2 needs at least 6 fields; with fewer, the message is dropped
            // and no event fires.
            if (exceptionList.Length < (exceptionCount * 3))
                return false;
            // i walks the split fields, three per exception.
            int i = 0;
            for (int eCount = 0; eCount < exceptionCount; eCount++)
            {
                try
                {
                    EFTSRVException exception = new EFTSRVException();
                    // Timestamps must match ddMMyyyyHHmmss exactly; a null provider means the
                    // current culture.
                    exception.ExceptionWhen = DateTime.ParseExact(exceptionList[i++], "ddMMyyyyHHmmss", null);
                    // A name may carry a suffix after '&'; only the part before it becomes the
                    // name.
                    string[] eData = exceptionList[i++].Split('&');
                    exception.ExceptionName = eData[0];
                    // A suffix starting with "CNP " yields an error number from its next four
                    // characters: "Timeout&CNP 0042" gives name "Timeout" and CNPError 42.
                    if (eData.Length == 2 && eData[1].IndexOf("CNP ") == 0)
                    {
                        exception.CNPError = int.Parse(eData[1].Substring(4, 4));
                    }
                    // The third field, parsed as an integer, is cast to the enum; an unparsable
                    // field gives 0.
                    exception.ExceptionType = (ExceptionTypeEnum)StrToIntDef(exceptionList[i++], 0);
                    resp.Exceptions.Add(exception);
                }
                catch (Exception)
                {
                    // Any parse failure abandons the whole list and no event is raised.
                    return false;
                }

            }
            if (OnExceptionList != null)
                OnExceptionList(this, resp);
            return false;

        }
        protected bool HandleStatsRemoteRegistryMsg(string data)
        {
            // Parses a registry reply: past the 48-character prefix, a 4-digit length, then the
            // data up to the end of the frame.
            EFTSRVMsgRemoteRegistry resp = new EFTSRVMsgRemoteRegistry();
            if (data.Length < 0)
                return false;
            int index = 6;
            resp.MsgType = data.Substring(index, MSG_TYPE_LEN)[0];
            index += MSG_TYPE_LEN;
            resp.StreamID = data.Substring(index, STREAM_ID_LEN);
            index += STREAM_ID_LEN;
            resp.HostID = data.Substring(index, HOST_ID_LEN);
            index += HOST_ID_LEN;
            resp.LicenseKey = data.Substring(index, LICENSE_KEY_LEN);
            index += LICENSE_KEY_LEN;
            index += 1;
            resp.RespLength = 0;
            // At 48 characters or fewer, RespLength stays 0 and RespData is not assigned.
            if (data.Length > 48)
            {
                resp.RespLength = StrToIntDef(data.Substring(index, 4), 0);
                index += 4;
                resp.RespData = data.Substring(index);
            }
            // The literal reply EMPTY leaves ValueExists unset; any other data marks the value as
            // present.
            if (resp.RespData != "EMPTY")
                resp.ValueExists = true;
            if (OnRemoteRegistry != null)
                OnRemoteRegistry(this, resp);
            return true;
        }
        protected bool HandleStatsRemoteRegistryReloadMsg(string data)
        {
            // A reload reply carries only the common prefix, and the event is raised with just
            // that.
            EFTSRVMsgRemoteRegistryReload resp = new EFTSRVMsgRemoteRegistryReload();
            if (data.Length < 0)
                return false;
            int index = 6;
            resp.MsgType = data.Substring(index, MSG_TYPE_LEN)[0];
            index += MSG_TYPE_LEN;
            resp.StreamID = data.Substring(index, STREAM_ID_LEN);
            index += STREAM_ID_LEN;
            resp.HostID = data.Substring(index, HOST_ID_LEN);
            index += HOST_ID_LEN;
            resp.LicenseKey = data.Substring(index, LICENSE_KEY_LEN);
            index += LICENSE_KEY_LEN;
            index += 1;
            if (OnRemoteRegistryReload != null)
                OnRemoteRegistryReload(this, resp);
            return true;
        }
        protected bool HandleStatsConfigServerPageMsg(string data)
        {
            // Reads a two-character response code at offset 48; the reset, insert, delete,
            // start/stop and trace reply parsers below read the same layout.
            EFTSRVMsgStatsConfigServerPage resp = new EFTSRVMsgStatsConfigServerPage();
            if (data.Length < 50)
                return false;
            int index = 6;
            resp.MsgType = data.Substring(index, MSG_TYPE_LEN)[0];
            index += MSG_TYPE_LEN;
            resp.StreamID = data.Substring(index, STREAM_ID_LEN);
            index += STREAM_ID_LEN;
            resp.HostID = data.Substring(index, HOST_ID_LEN);
            index += HOST_ID_LEN;
            resp.LicenseKey = data.Substring(index, LICENSE_KEY_LEN);
            index += LICENSE_KEY_LEN;
            index += 1;
            resp.ResponseCode = data.Substring(index, 2);
            if (OnConfigServerPage != null)
                OnConfigServerPage(this, resp);
            return true;
        }
        protected bool HandleStatsResetStatisticsMsg(string data)
        {
            // Same layout as the config-page reply, raised through OnResetStatistics.
            EFTSRVMsgStatsResetStatistics resp = new EFTSRVMsgStatsResetStatistics();
            if (data.Length < 50)
                return false;
            int index = 6;
            resp.MsgType = data.Substring(index, MSG_TYPE_LEN)[0];
            index += MSG_TYPE_LEN;
            resp.StreamID = data.Substring(index, STREAM_ID_LEN);
            index += STREAM_ID_LEN;
            resp.HostID = data.Substring(index, HOST_ID_LEN);
            index += HOST_ID_LEN;
            resp.LicenseKey = data.Substring(index, LICENSE_KEY_LEN);
            index += LICENSE_KEY_LEN;
            index += 1;
            resp.ResponseCode = data.Substring(index, 2);
            if (OnResetStatistics != null)
                OnResetStatistics(this, resp);
            return true;
        }
        protected bool HandleStatsInsertRouteMsg(string data)
        {
            // Reply to DoInsertRoute, read with the two-character response-code layout.
            EFTSRVMsgStatsInsertRoute resp = new EFTSRVMsgStatsInsertRoute();
            if (data.Length < 50)
                return false;
            int index = 6;
            resp.MsgType = data.Substring(index, MSG_TYPE_LEN)[0];
            index += MSG_TYPE_LEN;
            resp.StreamID = data.Substring(index, STREAM_ID_LEN);
            index += STREAM_ID_LEN;
            resp.HostID = data.Substring(index, HOST_ID_LEN);
            index += HOST_ID_LEN;
            resp.LicenseKey = data.Substring(index, LICENSE_KEY_LEN);
            index += LICENSE_KEY_LEN;
            index += 1;
            resp.ResponseCode = data.Substring(index, 2);
            if (OnInsertRoute != null)
                OnInsertRoute(this, resp);
            return true;
        }
        protected bool HandleStatsDeleteRouteMsg(string data)
        {
            // Reply to DoDeleteRoute, same response-code layout.
            EFTSRVMsgStatsDeleteRoute resp = new EFTSRVMsgStatsDeleteRoute();
            if (data.Length < 50)
                return false;
            int index = 6;
            resp.MsgType = data.Substring(index, MSG_TYPE_LEN)[0];
            index += MSG_TYPE_LEN;
            resp.StreamID = data.Substring(index, STREAM_ID_LEN);
            index += STREAM_ID_LEN;
            resp.HostID = data.Substring(index, HOST_ID_LEN);
            index += HOST_ID_LEN;
            resp.LicenseKey = data.Substring(index, LICENSE_KEY_LEN);
            index += LICENSE_KEY_LEN;
            index += 1;
            resp.ResponseCode = data.Substring(index, 2);
            if (OnDeleteRoute != null)
                OnDeleteRoute(this, resp);
            return true;
        }
        protected bool HandleStatsInsertLinkMsg(string data)
        {
            // Reply to DoInsertLink, same response-code layout.
            EFTSRVMsgStatsInsertLink resp = new EFTSRVMsgStatsInsertLink();
            if (data.Length < 50)
                return false;
            int index = 6;
            resp.MsgType = data.Substring(index, MSG_TYPE_LEN)[0];
            index += MSG_TYPE_LEN;
            resp.StreamID = data.Substring(index, STREAM_ID_LEN);
            index += STREAM_ID_LEN;
            resp.HostID = data.Substring(index, HOST_ID_LEN);
            index += HOST_ID_LEN;
            resp.LicenseKey = data.Substring(index, LICENSE_KEY_LEN);
            index += LICENSE_KEY_LEN;
            index += 1;
            resp.ResponseCode = data.Substring(index, 2);
            if (OnInsertLink != null)
                OnInsertLink(this, resp);
            return true;
        }
        protected bool HandleStatsDeleteLinkMsg(string data)
        {
            EFTSRVMsgStatsDeleteLink resp = new EFTSRVMsgStatsDeleteLink();
            if (data.Length < 50)
                return false;
            int index = 6;
            resp.MsgType = data.Substring(index, MSG_TYPE_LEN)[0];
            index += MSG_TYPE_LEN;
            resp.StreamID = data.Substring(index, STREAM_ID_LEN);
            index += STREAM_ID_LEN;
            resp.HostID = data.Substring(index, HOST_ID_LEN);
            index += HOST_ID_LEN;
            resp.LicenseKey = data.Substring(index, LICENSE_KEY_LEN);
            index += LICENSE_KEY_LEN;
            index += 1;
            resp.ResponseCode = data.Substring(index, 2);
            if (OnDeleteLink != null)
                OnDeleteLink(this, resp);
            return true;
        }
        protected bool HandleStatsInsertLineMsg(string data)
        {
            // Reply to DoInsertLine, same response-code layout.
            EFTSRVMsgStatsInsertLine resp = new EFTSRVMsgStatsInsertLine();
            if (data.Length < 50)
                return false;
            int index = 6;
            resp.MsgType = data.Substring(index, MSG_TYPE_LEN)[0];
            index += MSG_TYPE_LEN;
            resp.StreamID = data.Substring(index, STREAM_ID_LEN);
            index += STREAM_ID_LEN;
            resp.HostID = data.Substring(index, HOST_ID_LEN);
            index += HOST_ID_LEN;
            resp.LicenseKey = data.Substring(index, LICENSE_KEY_LEN);
            index += LICENSE_KEY_LEN;
            index += 1;
            resp.ResponseCode = data.Substring(index, 2);
            if (OnInsertLine != null)
                OnInsertLine(this, resp);
            return true;
        }
        protected bool HandleStatsDeleteLineMsg(string data)
        {
            EFTSRVMsgStatsDeleteLine resp = new EFTSRVMsgStatsDeleteLine();
            if (data.Length < 50)
                return false;
            int index = 6;
            resp.MsgType = data.Substring(index, MSG_TYPE_LEN)[0];
            index += MSG_TYPE_LEN;
            resp.StreamID = data.Substring(index, STREAM_ID_LEN);
            index += STREAM_ID_LEN;
            resp.HostID = data.Substring(index, HOST_ID_LEN);
            index += HOST_ID_LEN;
            resp.LicenseKey = data.Substring(index, LICENSE_KEY_LEN);
            index += LICENSE_KEY_LEN;
            index += 1;
            resp.ResponseCode = data.Substring(index, 2);
            if (OnDeleteLine != null)
                OnDeleteLine(this, resp);
            return true;
        }
        protected bool HandleStatsStartStopLineMsg(string data)
        {
            // Reply to DoStartStopLine, same response-code layout.
            EFTSRVMsgStatsStartStopLine resp = new EFTSRVMsgStatsStartStopLine();
            if (data.Length < 50)
                return false;
            int index = 6;
            resp.MsgType = data.Substring(index, MSG_TYPE_LEN)[0];
            index += MSG_TYPE_LEN;
            resp.StreamID = data.Substring(index, STREAM_ID_LEN);
            index += STREAM_ID_LEN;
            resp.HostID = data.Substring(index, HOST_ID_LEN);
            index += HOST_ID_LEN;
            resp.LicenseKey = data.Substring(index, LICENSE_KEY_LEN);
            index += LICENSE_KEY_LEN;
            index += 1;
            resp.ResponseCode = data.Substring(index, 2);
            if (OnStartStopLine != null)
                OnStartStopLine(this, resp);
            return true;
        }
        protected bool HandleStatsSetupTraceMsg(string data)
        {
            // Reply to DoSetupTrace, same response-code layout.
            EFTSRVMsgStatsSetupTrace resp = new EFTSRVMsgStatsSetupTrace();
            if (data.Length < 50)
                return false;
            int index = 6;
            resp.MsgType = data.Substring(index, MSG_TYPE_LEN)[0];
            index += MSG_TYPE_LEN;
            resp.StreamID = data.Substring(index, STREAM_ID_LEN);
            index += STREAM_ID_LEN;
            resp.HostID = data.Substring(index, HOST_ID_LEN);
            index += HOST_ID_LEN;
            resp.LicenseKey = data.Substring(index, LICENSE_KEY_LEN);
            index += LICENSE_KEY_LEN;
            index += 1;
            resp.ResponseCode = data.Substring(index, 2);
            if (OnSetupTrace != null)
                OnSetupTrace(this, resp);
            return true;
        }
        protected bool HandleStatsHostIDListForIPLineMsg(string data)
        {
            // Reply to DoHostIDListForIPLine: a response code, then, only when it is "00", a
            // 2-digit count and 28-character host records.
            EFTSRVMsgStatsHostIDListForIPLine resp = new EFTSRVMsgStatsHostIDListForIPLine();
            if (data.Length < 50)
                return false;
            int index = 6;
            resp.MsgType = data.Substring(index, MSG_TYPE_LEN)[0];
            index += MSG_TYPE_LEN;
            resp.StreamID = data.Substring(index, STREAM_ID_LEN);
            index += STREAM_ID_LEN;
            resp.HostID = data.Substring(index, HOST_ID_LEN);
            index += HOST_ID_LEN;
            resp.LicenseKey = data.Substring(index, LICENSE_KEY_LEN);
            index += LICENSE_KEY_LEN;
            index += 1;
            resp.ResponseCode = data.Substring(index, 2);
            index += 2;
            // The count is read only if at least two characters follow the code.
            if (resp.ResponseCode == "00" && data.Length >= index + 2)
            {
                int numHostIDs = StrToIntDef(data.Substring(index, 2), 0);
                index += 2;
                for (int i = 0; i < numHostIDs && index < data.Length; i++)
                {
                    // Each record is host ID 8 and interface status 20, converted without
                    // trimming; a record that does not fully fit ends the list.
                    if (data.Length < index + 28)
                        break;
                    EFTSRVLine.IPLineHostID hostStats = new EFTSRVLine.IPLineHostID();
                    hostStats.HostID = data.Substring(index, 8);
                    index += 8;
                    hostStats.InterfaceStatus = (InterfaceStatusEnum)TypeDescriptor.GetConverter(typeof(InterfaceStatusEnum)).ConvertFrom(data.Substring(index, 20));
                    index += 20;
                    resp.IpLineHostIDList.Add(hostStats);
                }
            }
            if (OnHostIDListForIPLine != null)
                OnHostIDListForIPLine(this, resp);
            return true;
        }
        //*** Public Functions - Regular usage (uses events)
        public bool Connect(string ipAddress, int port)
        {
            // Returns true at once when already connected; a failed connect raises OnConnectError
            // and returns false.
            bool r = true;
            if (clientSck.Connected)
                return r;
            if (!clientSck.Connect(ipAddress, port, true))
            {
                r = false;
                if (OnConnectError != null)
                    OnConnectError(this, new EventArgs());
            }
            return r;
        }
        public void Disconnect()
        {
            clientSck.Disconnect();
        }
        public void DoLineDial(bool dialLine)
        {
            // The client character is '6' for a dial-line request and a space otherwise, then
            // reset to a space after the send so later requests are unaffected.
            clientID = (dialLine ? '6' : ' ');
            licenseKey = EftSrvLink.BLANK_LICENSE_KEY;
            Send(CMDCODE_LINK_DIAL + "", MSGTYPE_LINK_MANAGEMENT_REQU);
            clientID = ' ';
        }
        public void DoLineHangUp(bool dialLine)
        {
            // Same client-character handling as DoLineDial, with the hang-up command.
            clientID = (dialLine ? '6' : ' ');
            licenseKey = EftSrvLink.BLANK_LICENSE_KEY;
            Send(CMDCODE_LINK_HANG_UP + "", MSGTYPE_LINK_MANAGEMENT_REQU);
            clientID = ' ';
        }
        public void DoLineStatus(bool dialLine)
        {
            // Same client-character handling, with the status command; DoLineStatusInline waits
            // for its reply.
            clientID = (dialLine ? '6' : ' ');
            licenseKey = EftSrvLink.BLANK_LICENSE_KEY;
            Send(CMDCODE_LINK_STATUS + "", MSGTYPE_LINK_MANAGEMENT_REQU);
            clientID = ' ';
        }
        public bool DoSendAS2805(string data)
        {
            // AS2805 requests carry GetLicenceKey's value instead of the blank key, and Send
            // right-aligns the host ID for this message type.
            licenseKey = GetLicenceKey();
            // Body is 'A' followed by the caller's data; Send's result is not passed back.
            Send(CMDCODE_AS2805_MSG + data, MSGTYPE_AS2805_REQU);
            return false;
        }
        public void DoStatsRequest(bool extendedStats)
        {
            // Body is the single sub-code character: 'j' for extended stats, '1' for the short
            // form.
            licenseKey = EftSrvLink.BLANK_LICENSE_KEY;
            if (extendedStats)
            {
                Send(STATS_EXTENDED_SUB_CODE + "", MSGTYPE_STATS_REQU);
            }
            else
            {
                Send(STATS_SUB_CODE + "", MSGTYPE_STATS_REQU);
            }
        }
        public void DoRouteList(bool extendedRouteList)
        {
            // Extended route lists use 'Z', short ones '2'.
            licenseKey = EftSrvLink.BLANK_LICENSE_KEY;
            if (extendedRouteList)
            {
                Send(ROUTES_EXTENDED_SUB_CODE + "", MSGTYPE_STATS_REQU);
            }
            else
            {
                Send(ROUTES_SUB_CODE + "", MSGTYPE_STATS_REQU);
            }
        }
        public void DoLinkList()
        {
            licenseKey = EftSrvLink.BLANK_LICENSE_KEY;
            Send(LINK_SUB_CODE + "", MSGTYPE_STATS_REQU);
        }
        public void DoLineList()
        {
            licenseKey = EftSrvLink.BLANK_LICENSE_KEY;
            // Body is only the line-list sub-code.
            Send("" + LINE_SUB_CODE, MSGTYPE_STATS_REQU);
        }
        public void DoClientList()
        {
            // Default page: 75 clients starting at offset 0.
            DoClientList(0, 75);
        }
        public void DoClientList(int clientListOffset, int numToReturn)
        {
            licenseKey = EftSrvLink.BLANK_LICENSE_KEY;
            // Example: offset 75 and count 75 give "0" + "000" + "0075" + "75" = "0000007575".
            // PadLeft does not truncate, so a count above 99 widens its field.
            string s = CLIENT_SUB_CODE +
                       "000" +
                       clientListOffset.ToString().PadLeft(4, '0') +
                       numToReturn.ToString().PadLeft(2, '0');
            Send(s, MSGTYPE_STATS_REQU);
        }
        public void DoLineProperties(string lineName)
        {
            licenseKey = EftSrvLink.BLANK_LICENSE_KEY;
            // The line name is right-padded to 20 characters; a longer name is sent whole.
            string s = LINE_PROPERTIES_SUB_CODE +
                       lineName.PadRight(20, ' ');
            Send(s, MSGTYPE_STATS_REQU);
        }
        public void DoLinkProperties(string linkName)
        {
            licenseKey = EftSrvLink.BLANK_LICENSE_KEY;
            // Same 20-character name field as DoLineProperties.
            string s = LINK_PROPERTIES_SUB_CODE +
                       linkName.PadRight(20, ' ');
            Send(s, MSGTYPE_STATS_REQU);
        }
        public void DoExceptionCount()
        {
            licenseKey = EftSrvLink.BLANK_LICENSE_KEY;
            string s = EXCEPTION_COUNT_SUB_CODE + "";
            Send(s, MSGTYPE_STATS_REQU);
        }
        public void DoExceptionList()
        {
            licenseKey = EftSrvLink.BLANK_LICENSE_KEY;
            string s = EXCEPTION_LIST_SUB_CODE + "";
            Send(s, MSGTYPE_STATS_REQU);
        }
        public void DoConfigServerPage(EFTSRVMsgStatsConfigServerPageRequest req)
        {
            licenseKey = EftSrvLink.BLANK_LICENSE_KEY;
            // Fixed-width config body: address 20, port 6, ident 16, password 16, then the taskbar
            // status character.
            string s = CONFIG_SERVER_PAGE_SUB_CODE +
                       req.ServerIPAddress.PadRight(20) +
                       req.ServerIPPort.ToString().PadRight(6) +
                       req.ServerIdent.PadRight(16) +
                       req.ServerPassword.PadRight(16) +
                       req.TaskBarIconStatus;
            Send(s, MSGTYPE_STATS_REQU);
        }
        public void DoResetStatistics(EFTSRVMsgStatsResetStatisticsRequest req)
        {
            licenseKey = EftSrvLink.BLANK_LICENSE_KEY;
            // The reset command is padded to 2 characters.
            string s = RESET_STATISTICS_SUB_CODE +
                       req.ResetCommand.PadRight(2);
            Send(s, MSGTYPE_STATS_REQU);
        }
        public void DoInsertRoute(EFTSRVMsgStatsInsertRouteRequest req)
        {
            licenseKey = EftSrvLink.BLANK_LICENSE_KEY;
            // A negative NII is sent as three spaces, which the route-list parser reads back as
            // -1; otherwise the number is right-aligned in 3 characters.
            string routeNII = "";
            if (req.Route.RouteNII >= 0) routeNII = req.Route.RouteNII.ToString();
            // Body: original and new names (20 each), host ID 8, client ID 8, SHA override 16, NII
            // 3, link name 20; host ID precedes client ID here, the reverse of the route-list
            // reply.
            string s = INSERT_ROUTE_SUB_CODE +
                       req.OriginalRouteName.PadRight(20) +
                       req.Route.RouteName.PadRight(20) +
                       req.Route.RouteHostID.PadRight(8) +
                       req.Route.RouteClientID.PadRight(8) +
                       req.Route.RouteSHAOverride.PadRight(16) +
                       routeNII.PadLeft(3, ' ') +
                       req.Route.RouteLinkName.PadRight(20);
            Send(s, MSGTYPE_STATS_REQU);
        }
        public void DoDeleteRoute(EFTSRVMsgStatsDeleteRouteRequest req)
        {
            licenseKey = EftSrvLink.BLANK_LICENSE_KEY;
            string s = DELETE_ROUTE_SUB_CODE +
                       req.RouteName.PadRight(20);
            Send(s, MSGTYPE_STATS_REQU);
        }
        public void DoInsertLink(EFTSRVMsgStatsInsertLinkRequest req)
        {
            licenseKey = EftSrvLink.BLANK_LICENSE_KEY;
            // Body: original and new link names (20 each), a 3-digit line count, then each line
            // name in 20 characters. Example: two lines give "002" followed by 40 name characters.
            string s = INSERT_LINK_SUB_CODE +
                       req.OriginalLinkName.PadRight(20) +
                       req.Link.LinkName.PadRight(20) +
                       req.Link.LinkLines.Count.ToString().PadLeft(3, '0');
            for (int i = 0; i < req.Link.LinkLines.Count; i++)
                s += req.Link.LinkLines[i].LineName.PadRight(20);
            Send(s, MSGTYPE_STATS_REQU);
        }
        public void DoDeleteLink(EFTSRVMsgStatsDeleteLinkRequest req)
        {
            licenseKey = EftSrvLink.BLANK_LICENSE_KEY;
            string s = DELETE_LINK_SUB_CODE +
                       req.LinkName.PadRight(20);
            Send(s, MSGTYPE_STATS_REQU);
        }
        public void DoInsertLine(EFTSRVMsgStatsInsertLineRequest req)
        {
            licenseKey = EftSrvLink.BLANK_LICENSE_KEY;
            // Flags are written as '1' or '0', numbers zero-padded to fixed widths and the header
            // type as its integer digit, the same encodings HandleStatsLinePropertiesMsg decodes.
            string s = INSERT_LINE_SUB_CODE +
                       req.OriginalLineName.PadRight(20) +
                       req.Line.LineName.PadRight(20) +
                       TypeDescriptor.GetConverter(typeof(LineTypeEnum)).ConvertToString(req.Line.LineType).PadRight(20) +
                       req.Line.LinePriority.ToString().PadLeft(2, '0') +
                       (req.Line.LineEnabled ? "1" : "0") +
                       req.Line.LinePhoneNumber.PadRight(20) +
                       req.Line.LineCOMPort.PadRight(6) +
                       (req.Line.LineHangupFlag ? "1" : "0") +
                       (req.Line.LineQuickConnectFlag ? "1" : "0") +
                       (req.Line.LineBlindDialFlag ? "1" : "0") +
                       (req.Line.LineLeasedLineFlag ? "1" : "0") +
                       (req.Line.LineNACSignonFlag ? "1" : "0") +
                       (req.Line.LineAudibleConnectFlag ? "1" : "0") +
                       (req.Line.LineTAPIFlag ? "1" : "0") +
                       (req.Line.LineStopRASFlag ? "1" : "0") +
                       req.Line.LineFillPollsNumber.ToString().PadLeft(3, '0') +
                       req.Line.LinePollAddress.ToString().PadLeft(3, '0') +
                       req.Line.LineCarrierWaitInterval.ToString().PadLeft(3, '0') +
                       req.Line.LineTimeout.ToString().PadLeft(4, '0') +
                       ((int)TypeDescriptor.GetConverter(typeof(LineHeaderTypeEnum)).ConvertTo(req.Line.LineHeaderType, typeof(int))).ToString() +
                       req.Line.LineNII.ToString().PadLeft(4, '0') +
                       (req.Line.LineNIIFromMsg ? "1" : "0") +
                       req.Line.LinePOSAME.PadRight(12) +
                       req.Line.LineHostAddress.PadRight(12) +
                       req.Line.LineHostServerAddress.PadRight(20) +
                       req.Line.LineHostServerPort.ToString().PadLeft(4, '0') +
                       (req.Line.LineAutoStartFlag ? "1" : "0") +
                       (req.Line.LinePVCFlag ? "1" : "0") +
                       (req.Line.LineSVCFlag ? "1" : "0") +
                       req.Line.LineX25Host.PadRight(20) +
                       (req.Line.LineReverseFlag ? "1" : "0") +
                       req.Line.LinePacketSize.ToString().PadLeft(8, '0') +
                       (req.Line.LineIdleTimerFlag ? "1" : "0") +
                       req.Line.LineIdleTime.ToString().PadLeft(4, '0') +
                       req.Line.LineCUDValue.PadRight(40) +
                       (req.Line.LineDLLTranslate ? "1" : "0") +
                       req.Line.LineDLLName.PadRight(40) +
                       req.Line.LineNonEFTSRVMode.ToString().PadLeft(2, '0') +
                       req.Line.LineNetID.ToString().PadLeft(2, '0') +
                       req.Line.LineLocalAddress.PadRight(30) +
                       (req.Line.LineAutoRestart ? "1" : "0") +
                       req.Line.LineDialRetries.ToString().PadLeft(2, '0') +
                       (req.Line.LineReflectMode ? "1" : "0") +
                       req.Line.LineENGMode.ToString().PadRight(1) +
                       req.Line.LineLineSpeed.ToString().PadRight(1) +
                       req.Line.LineNewIPPort.ToString().PadLeft(6, '0');
            Send(s, MSGTYPE_STATS_REQU);
        }
        public void DoDeleteLine(EFTSRVMsgStatsDeleteLineRequest req)
        {
            licenseKey = EftSrvLink.BLANK_LICENSE_KEY;
            string s = DELETE_LINE_SUB_CODE +
                       req.LineName.PadRight(20);
            Send(s, MSGTYPE_STATS_REQU);
        }
        public void DoStartStopLine(string lineName, bool startOrStopLine)
        {
            licenseKey = EftSrvLink.BLANK_LICENSE_KEY;
            // Start is sent as "01" and stop as "02" after the 20-character name.
            string s = START_STOP_LINE_SUB_CODE +
                       lineName.PadRight(20, ' ') +
                       (startOrStopLine ? "01" : "02");
            Send(s, MSGTYPE_STATS_REQU);
        }
        public void DoSetupTrace(EFTSRVMsgStatsSetupTraceRequest req)
        {
            licenseKey = EftSrvLink.BLANK_LICENSE_KEY;
            // Eight flag digits, a 9-digit size, a 40-character file name, a flag, a 40-character
            // log name and a 9-digit log size, in the same order extended stats report them.
            string s = SETUP_TRACE_SUB_CODE +
                       (req.TraceOptionRouting ? "1" : "0") +
                       (req.TraceOptionServer ? "1" : "0") +
                       (req.TraceOptionSocket ? "1" : "0") +
                       (req.TraceOptionInterface ? "1" : "0") +
                       (req.TraceOptionClients ? "1" : "0") +
                       (req.TraceOptionX25 ? "1" : "0") +
                       (req.TraceOptionAppendMode ? "1" : "0") +
                       (req.TraceOptionSaveTraceFiles ? "1" : "0") +
                       req.TraceSizeLimit.ToString().PadLeft(9, '0') +
                       req.TraceFilename.PadRight(40) +
                       (req.ExceptionLogEnabled ? "1" : "0") +
                       req.ExceptionLogName.PadRight(40) +
                       req.ExceptionLogSize.ToString().PadLeft(9, '0');
            Send(s, MSGTYPE_STATS_REQU);
        }
        public void DoHostIDListForIPLine(string lineName)
        {
            licenseKey = EftSrvLink.BLANK_LICENSE_KEY;
            // Asks for the host IDs of one line, named in 20 characters.
            string s = HOSTID_STATS_LIST_FOR_IP_LINE_SUB_CODE +
                       lineName.PadRight(20, ' ');
            Send(s, MSGTYPE_STATS_REQU);
        }
        //******
        public enum RemoteRegCmdRegRootEnum
        {
            /// <summary>
            /// Written into registry requests as the digit of its numeric value.
            /// </summary>
            LocalMachine = 0,
            CurrentUser = 1
        }
        public enum RemoteRegCmdRegTypeEnum
        {
            /// <summary>
            /// Data type digit: 0 for DWORD, 1 for string.
            /// </summary>
            DWORD = 0,
            String = 1
        }
        public void DoRemoteRegistryWrite(
            RemoteRegCmdRegRootEnum regRoot, // 1 byte
            string regPath, // 3 byte length + char string
            string regKey, // 2 byte length + char string
            RemoteRegCmdRegTypeEnum regType, // 1 byte
            string regData // 3 byte length + char string
            )
        {
            licenseKey = EftSrvLink.BLANK_LICENSE_KEY;
            string msg;
            // Write body: command '1', type digit, root digit, then path, key and data each after
            // their length. Example: DWORD, local machine, path "AB", key "K", data "7" give
            // "100002AB01K0017"; a path or data over 999 characters, or a key over 99, widens its
            // length field.
            msg = "1" + // Write (command 1)
                ((int)regType).ToString() + // Type of data (DWORD/String)
                ((int)regRoot).ToString() + // Where to write (Local Machine or Current User)
                regPath.Length.ToString().PadLeft(3, '0') +
                regPath +
                regKey.Length.ToString().PadLeft(2, '0') +
                regKey +
                regData.Length.ToString().PadLeft(3, '0') +
                regData;
            Send(REMOTEREGISTRY_SUB_CODE + msg, MSGTYPE_STATS_REQU);
        }
        public void DoRemoteRegistryRead(
            RemoteRegCmdRegRootEnum regRoot, // 1 byte
            string regPath, // 3 byte length + char string
            string regKey, // 2 byte length + char string
            RemoteRegCmdRegTypeEnum regType // 1 byte
            )
        {
            licenseKey = EftSrvLink.BLANK_LICENSE_KEY;
            string msg;
            // The read body has the same form as the write body, but ends with a zero data length
            // "000" and no data.
            msg = "0" + // Read (command 0)
                ((int)regType).ToString() + // Type of data (DWORD/String)
                ((int)regRoot).ToString() + // Where to read (Local Machine or Current User)
                regPath.Length.ToString().PadLeft(3, '0') +
                regPath +
                regKey.Length.ToString().PadLeft(2, '0') +
                regKey +
                "000";
            Send(REMOTEREGISTRY_SUB_CODE + msg, MSGTYPE_STATS_REQU);
        }
        public void DoRemoteRegistryReload()
        {
            licenseKey = EftSrvLink.BLANK_LICENSE_KEY;
            // A reload request has only its sub-code as body.
            Send(REMOTEREGISTRYRELOAD_SUB_CODE + "", MSGTYPE_STATS_REQU);
        }
        //*** Public Functions - Inline usage (uses events, but convenience functions simulate procedural ops)

        public EFTSRV DoCollectAllDetails()
        {
            // Uses the current connection, since no address is given, and requests every section.
            return DoCollectAllDetails(null, 0, true, true, true, true, true, true, true, true);
        }
        public EFTSRV DoCollectAllDetails(
            bool includeStats,
            bool includeClientList,
            bool includeRouteList,
            bool includeLinkList,
            bool includeLineList,
            bool includeLinkProperties,
            bool includeLineProperties,
            bool includeExtraProperties
            )
        {
            // Same selection flags, without opening a connection.
            return DoCollectAllDetails(null, 0,
                includeStats,
                includeClientList,
                includeRouteList,
                includeLinkList,
                includeLineList,
                includeLinkProperties,
                includeLineProperties,
                includeExtraProperties);
        }
        public EFTSRV DoCollectAllDetails(
            string ipAddress,
            int port,
            bool includeStats,
            bool includeClientList,
            bool includeRouteList,
            bool includeLinkList,
            bool includeLineList,
            bool includeLinkProperties,
            bool includeLineProperties,
            bool includeExtraProperties
            )
        {
            // newConn records whether this call opened the connection, so that only such a
            // connection is closed on failure; allOK gates each later step.
            bool newConn = false;
            bool allOK = true;

            EFTSRV eftBackup = null;

            // A connection is opened only when an address is given and none is open; the connect
            // reply supplies the version stored in the snapshot.
            if (ipAddress != null && !IsConnected())
            {
                EFTSRVMsgConnectResp resp = ConnectInline(ipAddress, port);
                allOK = (resp != null);
                if (allOK)
                {
                    newConn = true;
                    eftBackup = new EFTSRV();
                    // Version from the connect reply, trailing spaces removed; when the connection
                    // already existed, no version is set here.
                    eftBackup.EFTSRVVersion = resp.EFTSRVVersion.TrimEnd(' ');
                }
            }
            else
                eftBackup = new EFTSRV();

            // Each section runs only if every earlier one succeeded, in the order stats, clients,
            // routes, links, lines, link properties, line properties, extras.
            if (allOK)
            {
                if (includeStats)
                {
                    // DoStatsRequestInline picks the extended or short form from the server
                    // version.
                    EFTSRVMsgBase msg = DoStatsRequestInline();
                    allOK = (msg != null);
                    if (allOK)
                        eftBackup.Stats = ((EFTSRVMsgStatsGeneral)msg).Stats;
                }
            }
            if (allOK)
            {
                if (includeClientList)
                {
                    EFTSRVMsgBase msg;
                    // With stats gathered, the server's client count sizes the paging; otherwise
                    // one 75-client page is requested.
                    if (includeStats)
                        msg = DoClientListInline(eftBackup.Stats.NumOfClients);
                    else
                        msg = DoClientListInline();
                    allOK = (msg != null);
                    if (allOK)
                        eftBackup.Clients = ((EFTSRVMsgStatsClientList)msg).Clients;
                }
            }
            if (allOK)
            {
                if (includeRouteList)
                {
                    EFTSRVMsgBase msg = DoRouteListInline();
                    allOK = (msg != null);
                    if (allOK)
                        eftBackup.Routes = ((EFTSRVMsgStatsRouteList)msg).Routes;
                }
            }
            if (allOK)
            {
                if (includeLinkList)
                {
                    EFTSRVMsgBase msg = DoLinkListInline();
                    allOK = (msg != null);
                    if (allOK)
                        eftBackup.Links = ((EFTSRVMsgStatsLinkList)msg).Links;
                }
            }
            if (allOK)
            {
                if (includeLineList)
                {
                    EFTSRVMsgBase msg = DoLineListInline();
                    allOK = (msg != null);
                    if (allOK)
                        eftBackup.Lines = ((EFTSRVMsgStatsLineList)msg).Lines;
                }
            }
            if (allOK)
            {
                if (includeLinkProperties)
                {
                    // Each listed link is replaced by the full properties reply for its name; one
                    // missing reply stops the loop and fails the call.
                    for (int i = 0; i < eftBackup.Links.Count; i++)
                    {
                        EFTSRVLink link = eftBackup.Links[i];
                        EFTSRVMsgBase msg = DoLinkPropertiesInline(link.LinkName);
                        allOK = (msg != null);
                        if (!allOK)
                            break;
                        eftBackup.Links[i] = ((EFTSRVMsgStatsLinkProperties)msg).Link;
                    }
                }
            }
            if (allOK)
            {
                if (includeLineProperties)
                {
                    for (int i = 0; i < eftBackup.Lines.Count; i++)
                    {
                        EFTSRVLine line = eftBackup.Lines[i];
                        EFTSRVMsgBase msg = DoLinePropertiesInline(line.LineName);
                        allOK = (msg != null);
                        if (!allOK)
                            break;
                        // The list entry is replaced, but line still refers to the entry from the
                        // line list, whose type decides the next step.
                        eftBackup.Lines[i] = ((EFTSRVMsgStatsLineProperties)msg).Line;
                        // Host ID lists are fetched only for TCP/IP lines on servers at or above a
                        // fixed version; a missing or non-"00" reply leaves the line without them
                        // and does not fail the call.
                        if ((line.LineType == LineTypeEnum.TCPIP)
                            && (eftServerVersion != null) 
                            && (eftServerVersion >= new Version("4.2.5.35")))
                        {
                            msg = DoHostIDListForIPLineInline(line.LineName);
                            if (msg != null)
                            {
                                if (((EFTSRVMsgStatsHostIDListForIPLine)msg).ResponseCode == "00")
                                {
                                    eftBackup.Lines[i].IpLineHostIDList = ((EFTSRVMsgStatsHostIDListForIPLine)msg).IpLineHostIDList;
                                }
                            }
                        }
                    }
                }
            }
            if (allOK)
            {
                if (includeExtraProperties)
                {
                    // Reads one string value from a fixed registry path on the server's local
                    // machine; a reply of EMPTY is stored as an empty string.
                    EFTSRVMsgRemoteRegistry msg = DoRemoteRegistryReadInline(
                        RemoteRegCmdRegRootEnum.LocalMachine, 
                        "SOFTWARE\\\\REMEDY\\\\EFTSRV\\\\SERVER\\\\", 
                        "UNIQUE_KEY", 
                        RemoteRegCmdRegTypeEnum.String);
                    allOK = (msg != null);
                    if (allOK)
                        eftBackup.UniqueKey = (msg.ValueExists ? msg.RespData : "");
                    // The exception count is fetched next and copied into the snapshot when it
                    // arrives.
                    EFTSRVMsgExceptionCount msg2 = DoExceptionCountInline();
                    allOK = (msg2 != null);
                    if (allOK)
                        eftBackup.ExceptionCount = msg2.ExceptionCount;
                }
            }
            if (!allOK)
            {
                // On failure the connection is closed only if this call opened it, and the caller
                // gets null.
                if (newConn) Disconnect();
            }
            return (allOK ? eftBackup : null);
        }
        //********
        public EFTSRVMsgConnectResp ConnectInline(string ipAddress, int port)
        {
            // Clears the shared result and subscribes before connecting, so a connect message that
            // arrives at once is still captured.
            EFTSRVMsgConnectResp r = null;
            resultObj = null;
            OnConnectMessageEvent code = new OnConnectMessageEvent(EftSrvLink_OnConnectMessageEvent);
            OnConnectMessage += code;
            if (Connect(ipAddress, port))
            {
                // Waits only if no reply is stored yet: a pulse sent before Wait begins has no
                // waiter and is lost, so without this check the call would sit out the whole
                // timeout.
                lock (this)
                    if (resultObj == null)
                        Monitor.Wait(this, inlineFunctionTimeout);
                // After a timeout resultObj is still null, and so is the return value.
                r = (EFTSRVMsgConnectResp)resultObj;
            }
            // The handler is removed on every path, so later connect messages cannot overwrite
            // resultObj.
            OnConnectMessage -= code;
            return r;
        }
        public void DoLineDialInline(bool dialLine)
        {
            // Dial and hang-up have no reply to wait for; the inline forms only send.
            DoLineDial(dialLine);
        }
        public void DoLineHangUpInline(bool dialLine)
        {
            DoLineHangUp(dialLine);
        }
        public EFTSRVMsgLinkManagement DoLineStatusInline(bool dialLine)
        {
            // Every inline call below uses this pattern: clear resultObj, subscribe the private
            // handler, send, wait up to InlineFunctionTimeout on this instance, take resultObj
            // (null on timeout), unsubscribe.
            EFTSRVMsgLinkManagement r = null;
            resultObj = null;
            OnLinkManagementEvent code = new OnLinkManagementEvent(EftSrvLink_OnLinkManagementEvent);
            OnLineStatus += code;
            DoLineStatus(dialLine);
            // Monitor.Wait releases the lock while blocked, so the handler can take it to pulse.
            lock (this)
                Monitor.Wait(this, inlineFunctionTimeout);
            r = (EFTSRVMsgLinkManagement)resultObj;
            OnLineStatus -= code;
            return r;
        }
        public EFTSRVMsgAS2805 DoSendAS2805Inline(string data)
        {
            // Waits for the AS2805 response raised by HandleAS2805Msg.
            EFTSRVMsgAS2805 r = null;
            resultObj = null;
            OnAS2805Event code = new OnAS2805Event(EftSrvLink_OnAS2805Event);
            OnAS2805Resp += code;
            DoSendAS2805(data);
            lock (this)
                Monitor.Wait(this, inlineFunctionTimeout);
            r = (EFTSRVMsgAS2805)resultObj;
            OnAS2805Resp -= code;
            return r;
        }
        public EFTSRVMsgStatsGeneral DoStatsRequestInline()
        {
            // Extended stats are asked for only from servers at or above a fixed version; before
            // any connect message eftServerVersion is 0.0, so the short form is used.
            if ((eftServerVersion != null) && (eftServerVersion >= new Version("4.2.5.35")))
                return DoStatsRequestInline(true);
            else
                return DoStatsRequestInline(false);
        }
        public EFTSRVMsgStatsGeneral DoStatsRequestInline(bool extendedStats)
        {
            // Returns the parsed general stats, or null on timeout.
            EFTSRVMsgStatsGeneral r = null;
            resultObj = null;
            OnStatsGeneralEvent code = new OnStatsGeneralEvent(EftSrvLink_OnStatsGeneralEvent);
            OnStatsGeneral += code;
            DoStatsRequest(extendedStats);
            lock (this)
                Monitor.Wait(this, inlineFunctionTimeout);
            r = (EFTSRVMsgStatsGeneral)resultObj;
            OnStatsGeneral -= code;
            return r;
        }
        public EFTSRVMsgStatsRouteList DoRouteListInline()
        {
            // The same version rule picks the extended or short route list.
            if ((eftServerVersion != null) && (eftServerVersion >= new Version("4.2.5.35")))
                return DoRouteListInline(true);
            else
                return DoRouteListInline(false);
        }
        public EFTSRVMsgStatsRouteList DoRouteListInline(bool extendedRouteList)
        {
            EFTSRVMsgStatsRouteList r = null;
            resultObj = null;
            OnStatsRouteListEvent code = new OnStatsRouteListEvent(EftSrvLink_OnStatsRouteListEvent);
            OnRouteList += code;
            DoRouteList(extendedRouteList);
            lock (this)
                Monitor.Wait(this, inlineFunctionTimeout);
            r = (EFTSRVMsgStatsRouteList)resultObj;
            OnRouteList -= code;
            return r;
        }
        public EFTSRVMsgStatsLinkList DoLinkListInline()
        {
            // Waits for the link list raised by HandleStatsLinkListMsg.
            EFTSRVMsgStatsLinkList r = null;
            resultObj = null;
            OnStatsLinkListEvent code = new OnStatsLinkListEvent(EftSrvLink_OnStatsLinkListEvent);
            OnLinkList += code;
            DoLinkList();
            lock (this)
                Monitor.Wait(this, inlineFunctionTimeout);
            r = (EFTSRVMsgStatsLinkList)resultObj;
            OnLinkList -= code;
            return r;
        }
        public EFTSRVMsgStatsLineList DoLineListInline()
        {
            // Waits for the line list raised by HandleStatsLineListMsg.
            EFTSRVMsgStatsLineList r = null;
            resultObj = null;
            OnStatsLineListEvent code = new OnStatsLineListEvent(EftSrvLink_OnStatsLineListEvent);
            OnLineList += code;
            DoLineList();
            lock (this)
                Monitor.Wait(this, inlineFunctionTimeout);
            r = (EFTSRVMsgStatsLineList)resultObj;
            OnLineList -= code;
            return r;
        }
        public EFTSRVMsgStatsClientList DoClientListInline()
        {
            // With no known client count, asks for one page of 75.
            return DoClientListInline(75);
        }
        public EFTSRVMsgStatsClientList DoClientListInline(int statsNumClients)
        {
            int numClientsInStats = statsNumClients;
            // Servers below a fixed version get a single 75-client page, whatever count was
            // passed.
            if (eftServerVersion.CompareTo(new Version("4.2.5.31")) == -1)
                numClientsInStats = 75;
            // Starts with an empty list, so this method returns an object rather than null even
            // when no page arrives.
            EFTSRVMsgStatsClientList r = new EFTSRVMsgStatsClientList();
            resultObj = null;
            OnStatsClientListEvent code = new OnStatsClientListEvent(EftSrvLink_OnStatsClientListEvent);
            OnClientList += code;
            // While still 0, maxClients takes the caller's count; it then caps how many clients
            // each page contributes.
            if (maxClients == 0)
                maxClients = statsNumClients;
            // Requests pages of 75 by offset. Example: a count of 160 on a newer server sends
            // offsets 0, 75 and 150.
            for (int i = 0; i < numClientsInStats; i += 75)
            {
                DoClientList(i, 75);
                lock (this)
                    Monitor.Wait(this, inlineFunctionTimeout);
                // A null result after the wait ends paging with the clients gathered so far.
                if (resultObj == null)
                    break;
                // j counts within one page, so the cap limits each page, not the total.
                for (int j = 0; (j < maxClients) && (j < ((EFTSRVMsgStatsClientList)resultObj).Clients.Count); j++)
                    r.Clients.Add(((EFTSRVMsgStatsClientList)resultObj).Clients[j]);
            }
            OnClientList -= code;
            return r;
        }
        public EFTSRVMsgStatsLineProperties DoLinePropertiesInline(string lineName)
        {
            // Waits for the properties of one line, named in 20 characters.
            EFTSRVMsgStatsLineProperties r = null;
            resultObj = null;
            OnStatsLinePropertiesEvent code = new OnStatsLinePropertiesEvent(EftSrvLink_OnStatsLinePropertiesEvent);
            OnLineProperties += code;
            DoLineProperties(lineName);
            lock (this)
                Monitor.Wait(this, inlineFunctionTimeout);
            r = (EFTSRVMsgStatsLineProperties)resultObj;
            OnLineProperties -= code;
            return r;
        }
        public EFTSRVMsgStatsLinkProperties DoLinkPropertiesInline(string linkName)
        {
            // Waits for the properties of one link.
            EFTSRVMsgStatsLinkProperties r = null;
            resultObj = null;
            OnStatsLinkPropertiesEvent code = new OnStatsLinkPropertiesEvent(EftSrvLink_OnStatsLinkPropertiesEvent);
            OnLinkProperties += code;
            DoLinkProperties(linkName);
            lock (this)
                Monitor.Wait(this, inlineFunctionTimeout);
            r = (EFTSRVMsgStatsLinkProperties)resultObj;
            OnLinkProperties -= code;
            return r;
        }
        public EFTSRVMsgExceptionCount DoExceptionCountInline()
        {
            // Waits for the exception count; null on timeout.
            EFTSRVMsgExceptionCount r = null;
            resultObj = null;
            OnExceptionCountEvent code = new OnExceptionCountEvent(EftSrvLink_OnExceptionCountEvent);
            OnExceptionCount += code;
            DoExceptionCount();
            lock (this)
                Monitor.Wait(this, inlineFunctionTimeout);
            r = (EFTSRVMsgExceptionCount)resultObj;
            OnExceptionCount -= code;
            return r;
        }
        public EFTSRVMsgExceptionList DoExceptionListInline()
        {
            // Waits for the exception list, which HandleExceptionListMsg does not raise when any
            // entry fails to parse.
            EFTSRVMsgExceptionList r = null;
            resultObj = null;
            OnExceptionListEvent code = new OnExceptionListEvent(EftSrvLink_OnExceptionListEvent);
            OnExceptionList += code;
            DoExceptionList();
            lock (this)
                Monitor.Wait(this, inlineFunctionTimeout);
            r = (EFTSRVMsgExceptionList)resultObj;
            OnExceptionList -= code;
            return r;
        }


        public EFTSRVMsgRemoteRegistry DoRemoteRegistryWriteInline(
            RemoteRegCmdRegRootEnum regRoot, // 1 byte
            string regPath, // 3 byte length + char string
            string regKey, // 2 byte length + char string
            RemoteRegCmdRegTypeEnum regType, // 1 byte
            string regData // 3 byte length + char string
            )
        {
            // Waits for the registry reply to a write request.
            EFTSRVMsgRemoteRegistry r = null;
            resultObj = null;
            OnRemoteRegistryEvent code = new OnRemoteRegistryEvent(EftSrvLink_OnRemoteRegistryEvent);
            OnRemoteRegistry += code;
            DoRemoteRegistryWrite(regRoot, regPath, regKey, regType, regData);
            lock (this)
                Monitor.Wait(this, inlineFunctionTimeout);
            r = (EFTSRVMsgRemoteRegistry)resultObj;
            OnRemoteRegistry -= code;
            return r;
        }
        public EFTSRVMsgRemoteRegistry DoRemoteRegistryReadInline(
            RemoteRegCmdRegRootEnum regRoot, // 1 byte
            string regPath, // 3 byte length + char string
            string regKey, // 2 byte length + char string
            RemoteRegCmdRegTypeEnum regType // 1 byte
            )
        {
            // Waits for the registry reply to a read; ValueExists tells whether data other than
            // EMPTY came back.
            EFTSRVMsgRemoteRegistry r = null;
            resultObj = null;
            OnRemoteRegistryEvent code = new OnRemoteRegistryEvent(EftSrvLink_OnRemoteRegistryEvent);
            OnRemoteRegistry += code;
            DoRemoteRegistryRead(regRoot, regPath, regKey, regType);
            lock (this)
                Monitor.Wait(this, inlineFunctionTimeout);
            r = (EFTSRVMsgRemoteRegistry)resultObj;
            OnRemoteRegistry -= code;
            return r;
        }
        public EFTSRVMsgRemoteRegistryReload DoRemoteRegistryReloadInline()
        {
            // Waits for the reload acknowledgement.
            EFTSRVMsgRemoteRegistryReload r = null;
            resultObj = null;
            OnRemoteRegistryReloadEvent code = new OnRemoteRegistryReloadEvent(EftSrvLink_OnRemoteRegistryReloadEvent);
            OnRemoteRegistryReload += code;
            DoRemoteRegistryReload();
            lock (this)
                Monitor.Wait(this, inlineFunctionTimeout);
            r = (EFTSRVMsgRemoteRegistryReload)resultObj;
            OnRemoteRegistryReload -= code;
            return r;
        }
        public EFTSRVMsgStatsConfigServerPage DoConfigServerPageInline(EFTSRVMsgStatsConfigServerPageRequest req)
        {
            // Waits for the two-character response code of a config-page request.
            EFTSRVMsgStatsConfigServerPage r = null;
            resultObj = null;
            OnStatsConfigServerPageEvent code = new OnStatsConfigServerPageEvent(EftSrvLink_OnConfigServerPageEvent);
            OnConfigServerPage += code;
            DoConfigServerPage(req);
            lock (this)
                Monitor.Wait(this, inlineFunctionTimeout);
            r = (EFTSRVMsgStatsConfigServerPage)resultObj;
            OnConfigServerPage -= code;
            return r;
        }
        public EFTSRVMsgStatsResetStatistics DoResetStatisticsInline(EFTSRVMsgStatsResetStatisticsRequest req)
        {
            // Waits for the reset-statistics response code.
            EFTSRVMsgStatsResetStatistics r = null;
            resultObj = null;
            OnStatsResetStatisticsEvent code = new OnStatsResetStatisticsEvent(EftSrvLink_OnResetStatisticsEvent);
            OnResetStatistics += code;
            DoResetStatistics(req);
            lock (this)
                Monitor.Wait(this, inlineFunctionTimeout);
            r = (EFTSRVMsgStatsResetStatistics)resultObj;
            OnResetStatistics -= code;
            return r;
        }
        public EFTSRVMsgStatsInsertRoute DoInsertRouteInline(EFTSRVMsgStatsInsertRouteRequest req)
        {
            // Waits for the insert-route response code.
            EFTSRVMsgStatsInsertRoute r = null;
            resultObj = null;
            OnStatsInsertRouteEvent code = new OnStatsInsertRouteEvent(EftSrvLink_OnStatsInsertRouteEvent);
            OnInsertRoute += code;
            DoInsertRoute(req);
            lock (this)
                Monitor.Wait(this, inlineFunctionTimeout);
            r = (EFTSRVMsgStatsInsertRoute)resultObj;
            OnInsertRoute -= code;
            return r;
        }
        public EFTSRVMsgStatsDeleteRoute DoDeleteRouteInline(EFTSRVMsgStatsDeleteRouteRequest req)
        {
            EFTSRVMsgStatsDeleteRoute r = null;
            resultObj = null;
            OnStatsDeleteRouteEvent code = new OnStatsDeleteRouteEvent(EftSrvLink_OnStatsDeleteRouteEvent);
            OnDeleteRoute += code;
            DoDeleteRoute(req);
            lock (this)
                Monitor.Wait(this, inlineFunctionTimeout);
            r = (EFTSRVMsgStatsDeleteRoute)resultObj;
            OnDeleteRoute -= code;
            return r;
        }
        public EFTSRVMsgStatsInsertLink DoInsertLinkInline(EFTSRVMsgStatsInsertLinkRequest req)
        {
            // Waits for the insert-link response code.
            EFTSRVMsgStatsInsertLink r = null;
            resultObj = null;
            OnStatsInsertLinkEvent code = new OnStatsInsertLinkEvent(EftSrvLink_OnStatsInsertLinkEvent);
            OnInsertLink += code;
            DoInsertLink(req);
            lock (this)
                Monitor.Wait(this, inlineFunctionTimeout);
            r = (EFTSRVMsgStatsInsertLink)resultObj;
            OnInsertLink -= code;
            return r;
        }
        public EFTSRVMsgStatsDeleteLink DoDeleteLinkInline(EFTSRVMsgStatsDeleteLinkRequest req)
        {
            EFTSRVMsgStatsDeleteLink r = null;
            resultObj = null;
            OnStatsDeleteLinkEvent code = new OnStatsDeleteLinkEvent(EftSrvLink_OnStatsDeleteLinkEvent);
            OnDeleteLink += code;
            DoDeleteLink(req);
            lock (this)
                Monitor.Wait(this, inlineFunctionTimeout);
            r = (EFTSRVMsgStatsDeleteLink)resultObj;
            OnDeleteLink -= code;
            return r;
        }
        public EFTSRVMsgStatsInsertLine DoInsertLineInline(EFTSRVMsgStatsInsertLineRequest req)
        {
            // Waits for the insert-line response code.
            EFTSRVMsgStatsInsertLine r = null;
            resultObj = null;
            OnStatsInsertLineEvent code = new OnStatsInsertLineEvent(EftSrvLink_OnStatsInsertLineEvent);
            OnInsertLine += code;
            DoInsertLine(req);
            lock (this)
                Monitor.Wait(this, inlineFunctionTimeout);
            r = (EFTSRVMsgStatsInsertLine)resultObj;
            OnInsertLine -= code;
            return r;
        }
        public EFTSRVMsgStatsDeleteLine DoDeleteLineInline(EFTSRVMsgStatsDeleteLineRequest req)
        {
            EFTSRVMsgStatsDeleteLine r = null;
            resultObj = null;
            OnStatsDeleteLineEvent code = new OnStatsDeleteLineEvent(EftSrvLink_OnStatsDeleteLineEvent);
            OnDeleteLine += code;
            DoDeleteLine(req);
            lock (this)
                Monitor.Wait(this, inlineFunctionTimeout);
            r = (EFTSRVMsgStatsDeleteLine)resultObj;
            OnDeleteLine -= code;
            return r;
        }
        public EFTSRVMsgStatsStartStopLine DoStartStopLineInline(string lineName, bool startOrStopLine)
        {
            // Waits for the start/stop response code.
            EFTSRVMsgStatsStartStopLine r = null;
            resultObj = null;
            OnStatsStartStopLineEvent code = new OnStatsStartStopLineEvent(EftSrvLink_OnStatsStartStopLineEvent);
            OnStartStopLine += code;
            DoStartStopLine(lineName, startOrStopLine);
            lock (this)
                Monitor.Wait(this, inlineFunctionTimeout);
            r = (EFTSRVMsgStatsStartStopLine)resultObj;
            OnStartStopLine -= code;
            return r;
        }
        public EFTSRVMsgStatsSetupTrace DoSetupTraceInline(EFTSRVMsgStatsSetupTraceRequest req)
        {
            // Waits for the setup-trace response code.
            EFTSRVMsgStatsSetupTrace r = null;
            resultObj = null;
            OnStatsSetupTraceEvent code = new OnStatsSetupTraceEvent(EftSrvLink_OnStatsSetupTraceEvent);
            OnSetupTrace += code;
            DoSetupTrace(req);
            lock (this)
                Monitor.Wait(this, inlineFunctionTimeout);
            r = (EFTSRVMsgStatsSetupTrace)resultObj;
            OnSetupTrace -= code;
            return r;
        }
        public EFTSRVMsgStatsHostIDListForIPLine DoHostIDListForIPLineInline(string lineName)
        {
            // Waits for the host ID list; a response code other than "00" comes back with no
            // entries.
            EFTSRVMsgStatsHostIDListForIPLine r = null;
            resultObj = null;
            OnStatsHostIDListForIPLineEvent code = new OnStatsHostIDListForIPLineEvent(EftSrvLink_OnStatsHostIDListForIPLineEvent);
            OnHostIDListForIPLine += code;
            DoHostIDListForIPLine(lineName);
            lock (this)
                Monitor.Wait(this, inlineFunctionTimeout);
            r = (EFTSRVMsgStatsHostIDListForIPLine)resultObj;
            OnHostIDListForIPLine -= code;
            return r;
        }

        //********
        private void EftSrvLink_OnConnectMessageEvent(object sender, EFTSRVMsgConnectResp msg)
        {
            // Runs when the parsed reply is raised: stores it first, then pulses under the lock,
            // so the waiting inline caller wakes and finds resultObj set.
            resultObj = msg;
            lock (this)
                Monitor.Pulse(this);
        }
        private void EftSrvLink_OnLinkManagementEvent(object sender, EFTSRVMsgLinkManagement msg)
        {
            // Same store-then-pulse step for link-management replies.
            resultObj = msg;
            lock (this)
                Monitor.Pulse(this);
        }
        private void EftSrvLink_OnAS2805Event(object sender, EFTSRVMsgAS2805 msg)
        {
            resultObj = msg;
            lock (this)
                Monitor.Pulse(this);
        }
        private void EftSrvLink_OnStatsGeneralEvent(object sender, EFTSRVMsgStatsGeneral msg)
        {
            // Same store-then-pulse step for general stats.
            resultObj = msg;
            lock (this)
                Monitor.Pulse(this);
        }
        private void EftSrvLink_OnStatsRouteListEvent(object sender, EFTSRVMsgStatsRouteList msg)
        {
            resultObj = msg;
            lock (this)
                Monitor.Pulse(this);
        }
        private void EftSrvLink_OnStatsLinkListEvent(object sender, EFTSRVMsgStatsLinkList msg)
        {
            resultObj = msg;
            lock (this)
                Monitor.Pulse(this);
        }
        private void EftSrvLink_OnStatsLineListEvent(object sender, EFTSRVMsgStatsLineList msg)
        {
            resultObj = msg;
            lock (this)
                Monitor.Pulse(this);
        }
        private void EftSrvLink_OnStatsClientListEvent(object sender, EFTSRVMsgStatsClientList msg)
        {
            // Each client page pulses separately, waking DoClientListInline once per page.
            resultObj = msg;
            lock (this)
                Monitor.Pulse(this);
        }
        private void EftSrvLink_OnStatsLinkPropertiesEvent(object sender, EFTSRVMsgStatsLinkProperties msg)
        {
            resultObj = msg;
            lock (this)
                Monitor.Pulse(this);
        }
        private void EftSrvLink_OnStatsLinePropertiesEvent(object sender, EFTSRVMsgStatsLineProperties msg)
        {
            resultObj = msg;
            lock (this)
                Monitor.Pulse(this);
        }
        private void EftSrvLink_OnRemoteRegistryEvent(object sender, EFTSRVMsgRemoteRegistry msg)
        {
            // Shared by the read and write inline calls, since both replies arrive as the same
            // event.
            resultObj = msg;
            lock (this)
                Monitor.Pulse(this);
        }
        private void EftSrvLink_OnRemoteRegistryReloadEvent(object sender, EFTSRVMsgRemoteRegistryReload msg)
        {
            resultObj = msg;
            lock (this)
                Monitor.Pulse(this);
        }
        private void EftSrvLink_OnExceptionCountEvent(object sender, EFTSRVMsgExceptionCount msg)
        {
            resultObj = msg;
            lock (this)
                Monitor.Pulse(this);
        }
        private void EftSrvLink_OnExceptionListEvent(object sender, EFTSRVMsgExceptionList msg)
        {
            resultObj = msg;
            lock (this)
                Monitor.Pulse(this);
        }
        private void EftSrvLink_OnConfigServerPageEvent(object sender, EFTSRVMsgStatsConfigServerPage msg)
        {
            resultObj = msg;
            lock (this)
                Monitor.Pulse(this);
        }
        private void EftSrvLink_OnResetStatisticsEvent(object sender, EFTSRVMsgStatsResetStatistics msg)
        {
            resultObj = msg;
            lock (this)
                Monitor.Pulse(this);
        }
        private void EftSrvLink_OnStatsInsertRouteEvent(object sender, EFTSRVMsgStatsInsertRoute msg)
        {
            resultObj = msg;
            lock (this)
                Monitor.Pulse(this);
        }
        private void EftSrvLink_OnStatsDeleteRouteEvent(object sender, EFTSRVMsgStatsDeleteRoute msg)
        {
            resultObj = msg;
            lock (this)
                Monitor.Pulse(this);
        }
        private void EftSrvLink_OnStatsInsertLinkEvent(object sender, EFTSRVMsgStatsInsertLink msg)
        {
            resultObj = msg;
            lock (this)
                Monitor.Pulse(this);
        }
        private void EftSrvLink_OnStatsDeleteLinkEvent(object sender, EFTSRVMsgStatsDeleteLink msg)
        {
            resultObj = msg;
            lock (this)
                Monitor.Pulse(this);
        }
        private void EftSrvLink_OnStatsInsertLineEvent(object sender, EFTSRVMsgStatsInsertLine msg)
        {
            resultObj = msg;
            lock (this)
                Monitor.Pulse(this);
        }
        private void EftSrvLink_OnStatsDeleteLineEvent(object sender, EFTSRVMsgStatsDeleteLine msg)
        {
            resultObj = msg;
            lock (this)
                Monitor.Pulse(this);
        }
        private void EftSrvLink_OnStatsStartStopLineEvent(object sender, EFTSRVMsgStatsStartStopLine msg)
        {
            resultObj = msg;
            lock (this)
                Monitor.Pulse(this);
        }
        private void EftSrvLink_OnStatsSetupTraceEvent(object sender, EFTSRVMsgStatsSetupTrace msg)
        {
            resultObj = msg;
            lock (this)
                Monitor.Pulse(this);
        }
        private void EftSrvLink_OnStatsHostIDListForIPLineEvent(object sender, EFTSRVMsgStatsHostIDListForIPLine msg)
        {
            // Same store-then-pulse step for host ID lists.
            resultObj = msg;
            lock (this)
                Monitor.Pulse(this);
        }

        
    }
}
