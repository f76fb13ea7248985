/*
 * Carries a list of EFTSRVClient records that starts empty; the setter stores the caller's list
 * itself rather than a copy.
 */
using System.Collections.Generic;

namespace DrameNo
{
    public class EFTSRVMsgStatsClientList : EFTSRVMsgBase
    {
        public EFTSRVMsgStatsClientList()
        {
        }

        private List<EFTSRVClient> clients = new List<EFTSRVClient>();

        public List<EFTSRVClient> Clients
        {
            get
            {
                return clients;
            }
            set
            {
                clients = value;
            }
        }
    }
}
