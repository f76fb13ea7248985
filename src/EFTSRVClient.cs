/*
 * Holds one client's ID, status and address as strings and its transmit and receive counts as
 * ints, with no checks on the values set; a new client has empty strings and zero counts. EFTSRV
 * keeps these in its Clients list, and EFTSRVMsgStatsClientList carries them in a message.
 */
namespace DrameNo
{
    public class EFTSRVClient
    {
        public EFTSRVClient()
        {
        }

        private string clientID = "";
        private string clientStatus = "";
        private string clientAddress = "";
        /// <summary>
        /// The counters are plain ints that callers set; nothing here increments them.
        /// </summary>
        private int clientTXCount = 0;
        private int clientRXCount = 0;

        public string ClientID
        {
            get
            {
                return clientID;
            }
            set
            {
                clientID = value;
            }
        }

        public string ClientStatus
        {
            get
            {
                return clientStatus;
            }
            set
            {
                clientStatus = value;
            }
        }

        public string ClientAddress
        {
            get
            {
                return clientAddress;
            }
            set
            {
                clientAddress = value;
            }
        }

        public int ClientTXCount
        {
            get
            {
                return clientTXCount;
            }
            set
            {
                clientTXCount = value;
            }
        }

        public int ClientRXCount
        {
            get
            {
                return clientRXCount;
            }
            set
            {
                clientRXCount = value;
            }
        }
    }
}
