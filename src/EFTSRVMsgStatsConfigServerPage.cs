/*
 * Defines a request and a reply message, both derived from EFTSRVMsgBase. The request carries a
 * server address, port, identity, password, a current address and a one-character taskbar icon
 * flag as plain settable values with no checks. The reply carries only a response code. Sending,
 * parsing or storing these values happens outside these classes.
 */
namespace DrameNo
{
    //EFTSRVMsgStatsConfigServerPageRequest
    public class EFTSRVMsgStatsConfigServerPageRequest : EFTSRVMsgBase
    {
        /// <summary>
        /// Address and port are both held as strings and start empty, so an unset value reads as ""
        /// rather than null; the setters store null unchanged.
        /// </summary>
        private string serverIPAddress = "";
        public string ServerIPAddress
        {
            get { return serverIPAddress; }
            set { serverIPAddress = value; }
        }

        private string serverIPPort = "";
        public string ServerIPPort
        {
            get { return serverIPPort; }
            set { serverIPPort = value; }
        }

        private string serverIdent = "";
        public string ServerIdent
        {
            get { return serverIdent; }
            set { serverIdent = value; }
        }

        private string serverPassword = "";
        public string ServerPassword
        {
            get { return serverPassword; }
            set { serverPassword = value; }
        }

        private string serverIPAddressCurrent = "";
        public string ServerIPAddressCurrent
        {
            get { return serverIPAddressCurrent; }
            set { serverIPAddressCurrent = value; }
        }

        /// <summary>
        /// Defaults to the character '0', and any char is accepted.
        /// </summary>
        private char taskBarIconStatus = '0';
        public char TaskBarIconStatus
        {
            get { return taskBarIconStatus; }
            set { taskBarIconStatus = value; }
        }
    }

    //EFTSRVMsgStatsConfigServerPage
    public class EFTSRVMsgStatsConfigServerPage : EFTSRVMsgBase
    {
        /// <summary>
        /// Starts as "00", so a reply built without setting it still carries that code.
        /// </summary>
        private string responseCode = "00";
        public string ResponseCode
        {
            get { return responseCode; }
            set { responseCode = value; }
        }
    }
}
