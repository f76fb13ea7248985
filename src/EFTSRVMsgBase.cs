/*
 * Supplies the header fields that each message type here inherits: a one-character type code, a
 * stream ID, a host ID and a license key. A derived message adds only its own payload, so code
 * that handles any message can read these four through the base type.
 */
namespace DrameNo
{
    public class EFTSRVMsgBase
    {
        public EFTSRVMsgBase()
        {
        }

        /// <summary>
        /// A new message has a space as its type code and empty strings, not null.
        /// </summary>
        private char msgType = ' ';
        private string streamID = "";
        private string hostID = "";
        private string licenseKey = "";

        public char MsgType
        {
            get
            {
                return msgType;
            }
            set
            {
                msgType = value;
            }
        }

        public string StreamID
        {
            get
            {
                return streamID;
            }
            set
            {
                streamID = value;
            }
        }

        public string HostID
        {
            get
            {
                return hostID;
            }
            set
            {
                hostID = value;
            }
        }

        public string LicenseKey
        {
            get
            {
                return licenseKey;
            }
            set
            {
                licenseKey = value;
            }
        }

    }
}
